using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Scenes
{
    /// <summary>
    /// Represents main menu option.
    /// </summary>
    public class MainMenuOption
    {
        int _valueIndex = 0;
        int _min = 0;
        int _max = 0;
        Type enumType;

        /// <summary>
        /// Name of option
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Owning item
        /// </summary>
        public MainMenuItem Owner { get; private set; }
        /// <summary>
        /// Option type
        /// </summary>
        public MainMenuOptionType OptionType { get; set; }
        /// <summary>
        /// Get or sets the current value of option.
        /// </summary>
        public int ValueIndex
        {
            get { return _valueIndex; }
            // Clamps into _min.._max, the index range. Callers set ValueIndex to indices into Values.
            set { _valueIndex = (int)MathHelper.Clamp(value, _min, _max); }
        }
        /// <summary>
        /// All the possible values for this option.
        /// </summary>
        public string[] Values { get; set; }
        /// <summary>
        /// When navigating between values this is how many whole intervals to jump (i.e 5,10,20)
        /// </summary>
        public int Increment { get; set; }
        /// <summary>
        /// Represents if the option should stop at the end of the values.
        /// i.e end cap or wrap around.
        /// </summary>
        public bool Clamp { get; set; }
        /// <summary>
        /// A text to add to the end of thel option value.
        /// </summary>
        public string Postfix { get; set; }
        /// <summary>
        /// Invoked when the value has changed.
        /// </summary>
        public Action Changed { get; set; }
        /// <summary>
        /// Delegate that takes a string to convert to a string (i.e true -> Yes)
        /// </summary>
        public Func<string, string> Format { get; set; }

        /// <summary>
        /// Helper method to get the value text of an enumeration.
        /// </summary>
        /// <param name="enumType">Type of enumeration.</param>
        /// <returns>Returns the enumeration values as text.</returns>
        private string[] EnumGetNames(Type enumType)
        {
            // Public static fields of an enum are its members. This yields their names as text, in
            // declaration order.
            return (from h in enumType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                    select h.GetValue(null).ToString()).ToArray();
        }

        /// <summary>
        /// Main menu option constructor.
        /// </summary>
        /// <param name="name">Name of Option</param>
        /// <param name="owner">Owning item</param>
        /// <param name="enumType">Enumeration type.</param>
        public MainMenuOption(string name, MainMenuItem owner, Enum enumType)
        {
            Name = name;
            Owner = owner;
            OptionType = MainMenuOptionType.Enum;
            // Only the argument's type is used; its value does not pick the starting entry.
            Values = EnumGetNames(enumType.GetType());
            this.enumType = enumType.GetType();
            this.ValueIndex = 0;
            this._min = 0;
            this._max = this.Values.Length;
            this.Increment = 1;
            this.Clamp = true;
        }

        /// <summary>
        /// Main menu option constructor.
        /// </summary>
        /// <param name="name">Name of Option</param>
        /// <param name="owner">Owning item</param>
        /// <param name="minValue">Min value</param>
        /// <param name="maxValue">max value</param>
        public MainMenuOption(string name, MainMenuItem owner, int minValue, int maxValue)
        {
            Name = name;
            Owner = owner;
            OptionType = MainMenuOptionType.Numeric;
            
            List<string> values = new List<string>();
            // Inclusive on both ends: min 0 and max 100 give 101 strings.
            for (int i = minValue; i <= maxValue; i++)
            {
                values.Add(i.ToString());
            }
            Values = values.ToArray();
            this.ValueIndex = 0;
            this._min = 0;
            this._max = this.Values.Length - 1;
            this.Increment = 1;
            this.Clamp = true;
            this.Postfix = "";
        }

        /// <summary>
        /// Get the current value (using format delegate if set)
        /// </summary>
        public string GetValue()
        {
            // Format applies only to this text. The enum branch of GetValue<T> parses the raw
            // value instead.
            string strValue = Values[this.ValueIndex];
            if (this.Format != null)
            {
                strValue = this.Format(strValue);
            }

            return strValue;
        }

        /// <summary>
        /// Gets the current value casted as the type given
        /// </summary>
        /// <typeparam name="T">Type to cast the new value as.</typeparam>
        /// <returns>Returns the original value casted the type given.</returns>
        public T GetValue<T>()
        {
            var strValue = GetValue();

            if (this.OptionType == MainMenuOptionType.Enum)
            {
                // Parses the unformatted name, case-insensitively, so Format cannot break the enum
                // conversion.
                object val = Enum.Parse(this.enumType, Values[this.ValueIndex], true);
                return (T)Convert.ChangeType(val, typeof(T), null);
            }

            // For numeric options the formatted text is converted, so a Format delegate must
            // return text that still parses as T.
            return (T)Convert.ChangeType(strValue, typeof(T), null);
        }

        public bool SetCurrentValue(object val)
        {
            // Matches by string form. When nothing matches, it returns false, keeps the current
            // index, and never raises Changed.
            int index = Values.ToList().IndexOf(val.ToString());
            if (index >= 0)
            {
                this.ValueIndex = index;
            }

            return index >= 0;
        }

        /// <summary>
        /// Move to the next value.
        /// </summary>
        public void NextValue()
        {
            // With Clamp set, a step past the end is dropped rather than shortened. For example,
            // with Increment 5 over 101 values, index 98 stays at 98 and Changed is not raised.
            var nxt = this.ValueIndex + this.Increment;
            if (nxt >= this.Values.Length && this.Clamp)
            {
                return;
            }

            // Without Clamp, the wrap always goes to index 0, not to the leftover step.
            if (nxt >= this.Values.Length)
            {
                nxt = 0;
            }

            this.ValueIndex = nxt;
            InvokeChanged();
        }

        /// <summary>
        /// Move to the previous value.
        /// </summary>
        public void PreviousValue()
        {
            // With Clamp set, a step below 0 is dropped. For example, index 3 with Increment 5
            // stays at 3.
            var nxt = this.ValueIndex - this.Increment;
            if (nxt < 0 && this.Clamp)
            {
                return;
            }

            // Without Clamp, the wrap always goes to the last index.
            if (nxt < 0)
            {
                nxt = this.Values.Length-1;
            }

            this.ValueIndex = nxt;
            InvokeChanged();
        }

        /// <summary>
        /// Invokes the changed event.
        /// </summary>
        private void InvokeChanged()
        {
            // Changed may be unset; it is raised only after a step that actually moved.
            if (this.Changed != null)
            {
                this.Changed();
            }

        }

    }

}
