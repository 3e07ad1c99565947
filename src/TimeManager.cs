/*
 * Advances an in-game calendar in fixed steps. A day passes after secondsPerDay of game time, days
 * run 1 to 28 and months 1 to 12, after which the year increments. On a month rollover,
 * beforeMonthPassedEvent fires while the day still reads 29, and monthPassedEvent fires after the
 * new date is set. dayPassedEvent fires last, on every day.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    [SerializeField] private GameEvent beforeMonthPassedEvent;
    [SerializeField] private GameEvent monthPassedEvent;
    [SerializeField] private GameEvent dayPassedEvent;

    [SerializeField] private IntVariable currentYear;
    [SerializeField] private IntVariable currentMonth;
    [SerializeField] private IntVariable currentDay;

    [SerializeField] private FloatVariable secondsPerDay;

    private float lastDayPassedAt;

    private void Awake()
    {
        lastDayPassedAt = Time.time;
        currentYear.Value = 1;
        currentMonth.Value = 1;
        currentDay.Value = 1;
    }

    private void FixedUpdate()
    {
        float currentTime = Time.time;
        
        // Time.time is scaled time, and under pause, with infinite secondsPerDay, this test never
        // passes. At most one day advances per fixed step. The base resets to the current time
        // instead of adding the interval, so any overshoot is dropped.
        if (lastDayPassedAt + secondsPerDay.Value < currentTime)
        {
            currentDay.Value++;

            if (currentDay.Value > 28)
            {
                beforeMonthPassedEvent.Raise();
                currentDay.Value = 1;
                currentMonth.Value++;

                if (currentMonth.Value > 12)
                {
                    currentMonth.Value = 1;
                    currentYear.Value++;
                }
                monthPassedEvent.Raise();
            }

            dayPassedEvent.Raise();

            lastDayPassedAt = currentTime;
        }
    }
}
