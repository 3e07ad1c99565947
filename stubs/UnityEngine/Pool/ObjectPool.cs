// Stand-in for Unity's API: ObjectPool<T> (UnityEngine.Pool).
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class ObjectPool<T> where T : class
    {
        private readonly Stack<T> inactive = new Stack<T>();
        private readonly Func<T> createFunc;
        private readonly Action<T> actionOnGet, actionOnRelease, actionOnDestroy;
        private readonly bool collectionCheck;
        private readonly int maxSize;

        /// <summary>
        /// A null createFunc or a maxSize of zero or less is accepted here, unlike Unity's
        /// ObjectPool, which throws on both; defaultCapacity is ignored.
        /// </summary>
        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
                          Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            this.createFunc = createFunc;
            this.actionOnGet = actionOnGet;
            this.actionOnRelease = actionOnRelease;
            this.actionOnDestroy = actionOnDestroy;
            this.collectionCheck = collectionCheck;
            this.maxSize = maxSize;
        }

        public T Get()
        {
            var item = inactive.Count > 0 ? inactive.Pop() : createFunc();
            actionOnGet?.Invoke(item);
            return item;
        }

        public void Release(T element)
        {
            if (collectionCheck && inactive.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            actionOnRelease?.Invoke(element);
            if (inactive.Count < maxSize) inactive.Push(element);
            else actionOnDestroy?.Invoke(element);
        }
    }
}
