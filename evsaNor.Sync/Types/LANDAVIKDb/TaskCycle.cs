/*
 * Wire form of a task repetition rule: a required DateStart, a nullable DateEnd, an integer Count
 * and byte fields for the day, week, month, kind and type of the repetition, with Exceptions kept
 * as one string.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Repetition rule of a task (twin of TaskCycleEntity).</summary>
    public class TaskCycle : BaseItem
    {
        public int Count { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime? DateEnd { get; set; }
        public byte DayInMonth { get; set; }
        public byte DayNumberOfTheMonth { get; set; }
        public byte DayOfTheMonth { get; set; }
        public byte DaysOfTheWeek { get; set; }
        public byte Kind { get; set; }
        public byte MonthOfTheYear { get; set; }
        public byte Type { get; set; }
        public byte WhatHowMuch { get; set; }
        public string Exceptions { get; set; }
    }
}
