// Stand-in for Unity's API: the inline style of a VisualElement (IStyle) with the style value types the
// game's scripts set, plus the enums FontStyle and TextAnchor. Nothing is laid out or drawn; the values are
// kept, and display/visibility decide what the headless player shows.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }
}

namespace UnityEngine.UIElements
{
    public enum StyleKeyword { Undefined, Null, Auto, None, Initial }

    public enum DisplayStyle { Flex, None }

    public enum Visibility { Visible, Hidden }

    public enum LengthUnit { Pixel, Percent }

    public struct Length : IEquatable<Length>
    {
        public Length(float value) : this(value, LengthUnit.Pixel) { }

        public Length(float value, LengthUnit unit)
        {
            this.value = value;
            this.unit = unit;
        }

        public float value { get; set; }

        public LengthUnit unit { get; set; }

        public static implicit operator Length(float value) => new Length(value);

        public static bool operator ==(Length a, Length b) => a.Equals(b);

        public static bool operator !=(Length a, Length b) => !a.Equals(b);

        public bool Equals(Length other) => value.Equals(other.value) && unit == other.unit;

        public override bool Equals(object obj) => obj is Length other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(value, unit);

        public override string ToString() =>
            value.ToString(CultureInfo.InvariantCulture) + (unit == LengthUnit.Percent ? "%" : "px");
    }

    public struct Scale : IEquatable<Scale>
    {
        public Scale(Vector2 scale) : this(new Vector3(scale.x, scale.y, 1f)) { }

        public Scale(Vector3 scale) { value = scale; }

        public Vector3 value { get; set; }

        public bool Equals(Scale other) => value.x.Equals(other.value.x) && value.y.Equals(other.value.y) && value.z.Equals(other.value.z);

        public override bool Equals(object obj) => obj is Scale other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(value.x, value.y, value.z);
    }

    /// <summary>An image for a background: a texture or a sprite.</summary>
    public struct Background : IEquatable<Background>
    {
        public Texture2D texture { get; set; }

        public Sprite sprite { get; set; }

        public static Background FromTexture2D(Texture2D t) => new Background { texture = t };

        public static Background FromSprite(Sprite s) => new Background { sprite = s };

        public bool Equals(Background other) => ReferenceEquals(texture, other.texture) && ReferenceEquals(sprite, other.sprite);

        public override bool Equals(object obj) => obj is Background other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(texture, sprite);

        public override string ToString() => sprite != null ? sprite.name : texture != null ? texture.name : "none";
    }

    /// <summary>An enum style value, or a keyword (Null when the inline style does not set it).</summary>
    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        private T m_Value;
        private StyleKeyword m_Keyword;

        public StyleEnum(T v) : this(v, StyleKeyword.Undefined) { }

        public StyleEnum(StyleKeyword keyword) : this(default, keyword) { }

        private StyleEnum(T v, StyleKeyword keyword)
        {
            m_Value = v;
            m_Keyword = keyword;
        }

        public T value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);

        public static implicit operator StyleEnum<T>(StyleKeyword keyword) => new StyleEnum<T>(keyword);

        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.Equals(b);

        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !a.Equals(b);

        public bool Equals(StyleEnum<T> other) =>
            m_Keyword == other.m_Keyword && EqualityComparer<T>.Default.Equals(value, other.value);

        public override bool Equals(object obj) => obj is StyleEnum<T> other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(value, m_Keyword);

        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? m_Value.ToString() : m_Keyword.ToString();
    }

    public struct StyleLength : IEquatable<StyleLength>
    {
        private Length m_Value;
        private StyleKeyword m_Keyword;

        public StyleLength(float v) : this(new Length(v)) { }

        public StyleLength(Length v)
        {
            m_Value = v;
            m_Keyword = StyleKeyword.Undefined;
        }

        public StyleLength(StyleKeyword keyword)
        {
            m_Value = default;
            m_Keyword = keyword;
        }

        public Length value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleLength(float v) => new StyleLength(v);

        public static implicit operator StyleLength(Length v) => new StyleLength(v);

        public static implicit operator StyleLength(StyleKeyword keyword) => new StyleLength(keyword);

        public static bool operator ==(StyleLength a, StyleLength b) => a.Equals(b);

        public static bool operator !=(StyleLength a, StyleLength b) => !a.Equals(b);

        public bool Equals(StyleLength other) => m_Keyword == other.m_Keyword && value == other.value;

        public override bool Equals(object obj) => obj is StyleLength other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(value, m_Keyword);

        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? m_Value.ToString() : m_Keyword.ToString();
    }

    public struct StyleColor : IEquatable<StyleColor>
    {
        private Color m_Value;
        private StyleKeyword m_Keyword;

        public StyleColor(Color v)
        {
            m_Value = v;
            m_Keyword = StyleKeyword.Undefined;
        }

        public StyleColor(StyleKeyword keyword)
        {
            m_Value = default;
            m_Keyword = keyword;
        }

        public Color value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : Color.clear;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleColor(Color v) => new StyleColor(v);

        public static implicit operator StyleColor(StyleKeyword keyword) => new StyleColor(keyword);

        public static bool operator ==(StyleColor a, StyleColor b) => a.Equals(b);

        public static bool operator !=(StyleColor a, StyleColor b) => !a.Equals(b);

        public bool Equals(StyleColor other) => m_Keyword == other.m_Keyword && value == other.value;

        public override bool Equals(object obj) => obj is StyleColor other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(value, m_Keyword);

        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? m_Value.ToString() : m_Keyword.ToString();
    }

    public struct StyleBackground : IEquatable<StyleBackground>
    {
        private Background m_Value;
        private StyleKeyword m_Keyword;

        public StyleBackground(Background v)
        {
            m_Value = v;
            m_Keyword = v.texture == null && v.sprite == null ? StyleKeyword.None : StyleKeyword.Undefined;
        }

        public StyleBackground(Texture2D v) : this(Background.FromTexture2D(v)) { }

        public StyleBackground(Sprite v) : this(Background.FromSprite(v)) { }

        public StyleBackground(StyleKeyword keyword)
        {
            m_Value = default;
            m_Keyword = keyword;
        }

        public Background value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleBackground(Background v) => new StyleBackground(v);

        public static implicit operator StyleBackground(Texture2D v) => new StyleBackground(v);

        public static implicit operator StyleBackground(StyleKeyword keyword) => new StyleBackground(keyword);

        public static bool operator ==(StyleBackground a, StyleBackground b) => a.Equals(b);

        public static bool operator !=(StyleBackground a, StyleBackground b) => !a.Equals(b);

        public bool Equals(StyleBackground other) => m_Keyword == other.m_Keyword && value.Equals(other.value);

        public override bool Equals(object obj) => obj is StyleBackground other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(value, m_Keyword);

        public override string ToString() => m_Keyword == StyleKeyword.Undefined ? m_Value.ToString() : m_Keyword.ToString();
    }

    public struct StyleScale : IEquatable<StyleScale>
    {
        private Scale m_Value;
        private StyleKeyword m_Keyword;

        public StyleScale(Scale v)
        {
            m_Value = v;
            m_Keyword = StyleKeyword.Undefined;
        }

        public StyleScale(StyleKeyword keyword)
        {
            m_Value = default;
            m_Keyword = keyword;
        }

        public Scale value
        {
            get => m_Keyword == StyleKeyword.Undefined ? m_Value : default;
            set
            {
                m_Value = value;
                m_Keyword = StyleKeyword.Undefined;
            }
        }

        public StyleKeyword keyword { get => m_Keyword; set => m_Keyword = value; }

        public static implicit operator StyleScale(Scale v) => new StyleScale(v);

        public static implicit operator StyleScale(StyleKeyword keyword) => new StyleScale(keyword);

        public static bool operator ==(StyleScale a, StyleScale b) => a.Equals(b);

        public static bool operator !=(StyleScale a, StyleScale b) => !a.Equals(b);

        public bool Equals(StyleScale other) => m_Keyword == other.m_Keyword && value.Equals(other.value);

        public override bool Equals(object obj) => obj is StyleScale other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(value, m_Keyword);
    }

    /// <summary>The inline style of an element: only the properties the game's scripts set.</summary>
    public interface IStyle
    {
        StyleEnum<DisplayStyle> display { get; set; }
        StyleEnum<Visibility> visibility { get; set; }
        StyleLength top { get; set; }
        StyleLength width { get; set; }
        StyleColor color { get; set; }
        StyleColor backgroundColor { get; set; }
        StyleBackground backgroundImage { get; set; }
        StyleColor unityBackgroundImageTintColor { get; set; }
        StyleScale scale { get; set; }
        StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; }
        StyleEnum<TextAnchor> unityTextAlign { get; set; }
    }

    /// <summary>Every property starts as keyword Null (not set inline), as in Unity.</summary>
    internal sealed class InlineStyle : IStyle
    {
        public StyleEnum<DisplayStyle> display { get; set; } = StyleKeyword.Null;
        public StyleEnum<Visibility> visibility { get; set; } = StyleKeyword.Null;
        public StyleLength top { get; set; } = StyleKeyword.Null;
        public StyleLength width { get; set; } = StyleKeyword.Null;
        public StyleColor color { get; set; } = StyleKeyword.Null;
        public StyleColor backgroundColor { get; set; } = StyleKeyword.Null;
        public StyleBackground backgroundImage { get; set; } = StyleKeyword.Null;
        public StyleColor unityBackgroundImageTintColor { get; set; } = StyleKeyword.Null;
        public StyleScale scale { get; set; } = StyleKeyword.Null;
        public StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; } = StyleKeyword.Null;
        public StyleEnum<TextAnchor> unityTextAlign { get; set; } = StyleKeyword.Null;
    }
}
