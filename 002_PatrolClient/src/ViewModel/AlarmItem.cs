/*
 * Holds one alarm time and its selected flag, and calls OnItemChange each time IsSelect is
 * assigned.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;

namespace PatrolClient.ViewModel
{
    public class AlarmItem : BindableBase
    {
        private bool isSelect;

        public bool IsSelect
        {
            get { return isSelect; }
            // OnItemChange fires after every assignment, even when the value does not change.
            set { SetProperty(ref isSelect, value); OnItemChange?.Invoke(); }
        }
        private TimeSpan? alarmTime;

        public TimeSpan? AlarmTime
        {
            get { return alarmTime; }
            set
            {
                // Setting a time selects the item and clearing it deselects it, and both go
                // through IsSelect, so OnItemChange fires too.
                SetProperty(ref alarmTime, value);
                if (!alarmTime.HasValue)
                {
                    this.IsSelect = false;
                }
                else
                {
                    this.IsSelect = true;
                }
            }
        }

        public Action OnItemChange { get; set; }

        public AlarmItem(bool isSelect, TimeSpan alarm, Action onItemChange)
        {
            // OnItemChange is assigned last, so the constructor's own sets never call it. Because
            // alarm is never null, IsSelect always ends up true.
            this.IsSelect = isSelect;
            this.AlarmTime = alarm;
            this.OnItemChange = onItemChange;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is AlarmItem)) { return false; }
            var item = (obj as AlarmItem);
            // An item with no time is never equal to anything. Otherwise 00:30:00 equals 1800
            // seconds only if both IsSelect values match.
            if (!item.AlarmTime.HasValue || !this.AlarmTime.HasValue) { return false; }

            return item.AlarmTime.Value.TotalSeconds == this.AlarmTime.Value.TotalSeconds && item.IsSelect == this.IsSelect;
        }
        public override int GetHashCode()
        {
            return AlarmTime.GetHashCode() ^ IsSelect.GetHashCode();
        }
    }
}
