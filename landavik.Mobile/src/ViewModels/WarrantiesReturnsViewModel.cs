/*
 * Holds the state of a warranty or return editor with three exclusive choices: none, a number, or
 * unlimited. The incoming "Value" integer is decoded as 0 for none, 999 for unlimited, and
 * anything else as that number, and GetValue encodes the choice back the same way. The three
 * Active properties act as radio buttons over _valueType. Value keeps the entered number
 * separately, so switching choices does not lose it.
 */
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using evsaNor.Repository;
using System;

namespace landavik.Mobile.ViewModels
{
    public class WarrantiesReturnsViewModel : BaseViewModel
    {
        private enum eValueType
        {
            Empty,
            Value,
            Inifinity
        };

        /// <summary>
        /// Set from the "Type" parameter. If that parameter is missing or unparsable, the enum's
        /// default stays, and the title and labels follow that default.
        /// </summary>
        public WarrantiesReturnsEnum ViewMode;

        private eValueType _valueType;
        private int _value;

        public WarrantiesReturnsViewModel()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);

            string wmode;
            if (parameters.TryGetString("Type", out wmode))
            {
                if (Enum.TryParse<WarrantiesReturnsEnum>(wmode, out var vmode))
                {
                    ViewMode = vmode;
                }
            }
            Title = (ViewMode == WarrantiesReturnsEnum.Warranty) ? AppResources.Warranty : AppResources.Return;

            // When the value is 0 or 999, the number field is prefilled with 24 for Warranty or 14
            // otherwise. For example, a return with 999 selects unlimited and shows 14 as the
            // number.
            _value = parameters.GetInt("Value");
            if (_value == 0)
            {
                _valueType = eValueType.Empty;
                _value = ((ViewMode == WarrantiesReturnsEnum.Warranty) ? 24 : 14);
            }
            else if (_value == 999)
            {
                _valueType = eValueType.Inifinity;
                _value = ((ViewMode == WarrantiesReturnsEnum.Warranty) ? 24 : 14);
            }
            else
            {
                _valueType = eValueType.Value;
            }

            UpdateValue(_valueType);
        }

        /// <summary>
        /// Stores the choice and raises notifications for every property that depends on it, the
        /// labels included.
        /// </summary>
        private void UpdateValue(eValueType type)
        {
            _valueType = type;

            OnPropertyChanged(nameof(LackActive));
            OnPropertyChanged(nameof(ValueActive));
            OnPropertyChanged(nameof(InfinityActive));
            OnPropertyChanged(nameof(ValueName));
            OnPropertyChanged(nameof(InfinityName));
        }

        /// <summary>
        /// The entered number is returned only while the number choice is active. For example,
        /// _value 24 with the none choice returns 0.
        /// </summary>
        public int GetValue()
        {
            switch (_valueType)
            {
                case eValueType.Empty:
                    return 0;
                case eValueType.Value:
                    return _value;
                case eValueType.Inifinity:
                    return 999;
            }
            return 0;
        }


        public int Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public bool LackActive
        {
            get { return _valueType == eValueType.Empty; }
            set
            {
                // Only setting true on a different choice switches it. A false value or a repeat
                // just re-raises the notification, so a control that was unchecked reads back the
                // unchanged state.
                if (value && _valueType != eValueType.Empty)
                {
                    UpdateValue(eValueType.Empty);
                }
                else
                {
                    OnPropertyChanged(nameof(LackActive));
                }
            }
        }

        public bool ValueActive
        {
            get { return _valueType == eValueType.Value; }
            set
            {
                if (value && _valueType != eValueType.Value)
                {
                    UpdateValue(eValueType.Value);
                }
                else
                {
                    OnPropertyChanged(nameof(ValueActive));
                }
            }
        }

        public bool InfinityActive
        {
            get { return _valueType == eValueType.Inifinity; }
            set
            {
                if (value && _valueType != eValueType.Inifinity)
                {
                    UpdateValue(eValueType.Inifinity);
                }
                else
                {
                    OnPropertyChanged(nameof(InfinityActive));
                }
            }
        }


        /// <summary>
        /// The labels follow ViewMode: the warranty texts for Warranty and the return texts for any
        /// other mode.
        /// </summary>
        public string ValueName => ViewMode == WarrantiesReturnsEnum.Warranty ? AppResources.MonthNo : AppResources.DayNo;
        public string InfinityName => ViewMode == WarrantiesReturnsEnum.Warranty ? AppResources.Eternal : AppResources.NoLimit;
    }
}
