/*
 * A templated numeric entry control keeps an integer Value clamped between MinimumValue and
 * MaximumValue and mirrored into a string ValueString, each updating the other. Up and Down keys
 * step Value by ValueChangeOnTime through routed commands. Typed characters, pasted text and key
 * presses in the template's PART_EditableTextBox are filtered by Mask and the limits. The static
 * constructor registers properties, events, commands and class handlers before any instance
 * exists, and OnApplyTemplate then wires the text box events. Changes raise ValueChanged, and text
 * that reads as 0 raises ZeroValue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Globalization;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PrintPhotoComboBox : System.Windows.Controls.Control
    {
        static PrintPhotoComboBox()
        {
            // Assigned first because every registration below passes it as the owner type.
            m_typeofThis = typeof(PrintPhotoComboBox);

            // Every write to Value passes through CoerceValue before OnValueChanged sees it; the
            // default is 0.
            ValueProperty = DependencyProperty.Register(
              "Value",
              typeof(int),
              m_typeofThis,
              new FrameworkPropertyMetadata
              (DefaultValue,
              new PropertyChangedCallback(OnValueChanged),
              new CoerceValueCallback(CoerceValue)));

            // ValueString defaults to null; its callback parses it back into Value.
            ValueStringProperty = DependencyProperty.Register(
             "ValueString",
             typeof(string),
             m_typeofThis,
             new FrameworkPropertyMetadata
             (null,
            new PropertyChangedCallback(OnValueStringChanged)));

            // A change to either limit, like a change to Mask, goes through ValidateTextBox.
            MinimumValueProperty = DependencyProperty.RegisterAttached(
              "MinimumValue",
              typeof(int),
              m_typeofThis,
              new FrameworkPropertyMetadata(DefaultMinValue, new PropertyChangedCallback(OnMinimumValueChangedCallback)));

            MaximumValueProperty = DependencyProperty.RegisterAttached(
            "MaximumValue",
            typeof(int),
            m_typeofThis,
            new FrameworkPropertyMetadata(DefaultMaxValue, new PropertyChangedCallback(OnMaximumValueChangedCallback)));

            // Its change callback does nothing; the step is read only by OnIncrease and
            // OnDecrease.
            ValueChangeOnTimeProperty = DependencyProperty.RegisterAttached(
           "ValueChangeOnTime",
           typeof(int),
           m_typeofThis,
           new FrameworkPropertyMetadata(DefaultChange, new PropertyChangedCallback(OnValueChangeOnTime)));

            MaskProperty = DependencyProperty.RegisterAttached(
             "Mask",
             typeof(MaskType),
             m_typeofThis,
             new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMaskChangedCallback)));

            // Both events bubble, so a parent element can handle them for every box it contains.
            ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), m_typeofThis);

            ZeroValueEvent = EventManager.RegisterRoutedEvent("ZeroValue", RoutingStrategy.Bubble, typeof(RoutedEventHandler), m_typeofThis);

            InitializeCommands();

            // Ties the control to the theme style keyed by this type, which has to supply the
            // template holding PART_EditableTextBox.
            DefaultStyleKeyProperty.OverrideMetadata(m_typeofThis,
                new FrameworkPropertyMetadata(m_typeofThis));

            // The final true asks for mouse-downs that other elements have already handled, so
            // clicks inside the text box still reach OnMouseDownThunk.
            EventManager.RegisterClassHandler(
                 m_typeofThis, Mouse.MouseDownEvent,
                 new MouseButtonEventHandler(OnMouseDownThunk), true);

            // Also registered for handled events, so every paste into the control is screened by
            // OnDataObjectPasting.
            EventManager.RegisterClassHandler(m_typeofThis,
            DataObject.PastingEvent,
            new DataObjectPastingEventHandler(OnDataObjectPasting), true);
        }
        public PrintPhotoComboBox()
        {

        }

        /// <summary>
        /// Looked up in the applied template on every access; it is null before a template is
        /// applied or when the part is missing.
        /// </summary>
        public TextBox EditableTextBox
        {
            get
            {
                return GetTemplateChild("PART_EditableTextBox") as TextBox;
            }
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no TextBox named PART_EditableTextBox, this dereference throws a
            // NullReferenceException.
            this.EditableTextBox.PreviewTextInput += new TextCompositionEventHandler(TextBox_PreviewTextInput);
            this.EditableTextBox.TextChanged += new TextChangedEventHandler(EditableTextBox_TextChanged);
            EditableTextBox.PreviewKeyDown += new KeyEventHandler(EditableTextBox_PreviewKeyDown);
            this.EditableTextBox.KeyUp += new KeyEventHandler(EditableTextBox_KeyUp);
        }
        #region Properties

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public string ValueString
        {
            get { return (string)GetValue(ValueStringProperty); }
            set { SetValue(ValueStringProperty, value); }
        }
        public int MinimumValue
        {
            get { return (int)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }


        public int MaximumValue
        {
            get { return (int)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public int ValueChangeOnTime
        {
            get { return (int)GetValue(ValueChangeOnTimeProperty); }
            set { SetValue(ValueChangeOnTimeProperty, value); }
        }
        public MaskType Mask
        {
            get { return (MaskType)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }
        /// <summary>
        /// The event is raised before ValueString is rewritten, so ValueChanged handlers still read
        /// the old string. The rewrite then re-enters UpdateValue, which writes the same number
        /// back. Because that equals the current value, no second change is reported and the loop
        /// ends.
        /// </summary>
        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PrintPhotoComboBox xSlider = (PrintPhotoComboBox)obj;
            int oldVal = (int)args.OldValue;
            int newVal = (int)args.NewValue;
            RoutedPropertyChangedEventArgs<int> e = new RoutedPropertyChangedEventArgs<int>(oldVal, newVal, ValueChangedEvent);

            xSlider.OnValueChanged(e);
            xSlider.UpdateValueString();
        }
        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<int> args)
        {
            RaiseEvent(args);
        }
        /// <summary>
        /// Clamps by taking Min with the maximum, then Max with the minimum. With limits 0 and
        /// 10000, 12000 becomes 10000 and -5 becomes 0. If the minimum exceeds the maximum, the
        /// minimum wins: limits 10 and 5 turn 7 into 5 and then 10.
        /// </summary>
        private static object CoerceValue(DependencyObject element, object value)
        {
            int newVal = (int)value;
            PrintPhotoComboBox xSlider = (PrintPhotoComboBox)element;
            newVal = Math.Max(xSlider.MinimumValue, Math.Min(xSlider.MaximumValue, newVal));
            return newVal;
        }
        private static void OnValueStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PrintPhotoComboBox PrintPhotoXComboBox = (PrintPhotoComboBox)d;
            PrintPhotoXComboBox.UpdateValue();
        }
        /// <summary>
        /// Null or empty text sets Value to 0, which coercion lifts to MinimumValue when that is
        /// positive; any other text must parse as an Int32, or int.Parse throws.
        /// </summary>
        private void UpdateValue()
        {
            if (string.IsNullOrEmpty(ValueString))
            {
                SetValue(ValueProperty, 0);
                return;
            }
            int intVal = int.Parse(ValueString);
            SetValue(ValueProperty, intVal);
        }
        private void UpdateValueString()
        {
            string strVal = Value.ToString();
            SetValue(ValueStringProperty, strVal);
        }
        private static void OnMinimumValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PrintPhotoComboBox TextBox = d as PrintPhotoComboBox;
            ValidateTextBox(TextBox);
        }
        private static void OnMaximumValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PrintPhotoComboBox TextBox = d as PrintPhotoComboBox;
            ValidateTextBox(TextBox);
        }
        private static void OnValueChangeOnTime(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        private static void OnMaskChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PrintPhotoComboBox TextBox = d as PrintPhotoComboBox;
            ValidateTextBox(TextBox);
        }


        /// <summary>
        /// With Mask set to Any nothing happens; otherwise Value's own text is checked by
        /// ValidateValue, and the result is converted and assigned back to Value.
        /// </summary>
        private static void ValidateTextBox(PrintPhotoComboBox curComboBox)
        {
            if (curComboBox.Mask != MaskType.Any)
            {
                string validatedStr = curComboBox.ValidateValue(curComboBox.Mask, curComboBox.Value.ToString(), curComboBox.MinimumValue, curComboBox.MaximumValue);
                curComboBox.Value = Convert.ToInt32(validatedStr);
            }
        }

        #endregion

        /// <summary>
        /// Defaults used by the registrations: range 0 to 10000, starting value 0, arrow step 1.
        /// </summary>
        private const int DefaultMinValue = 0;
        private const int DefaultValue = 0;
        private const int DefaultMaxValue = 10000;
        private const int DefaultChange = 1;


        /// <summary>
        /// Instead of letting the TextBox insert the typed text, this builds the text the edit
        /// would produce, validates and normalises it, and writes it back with a new caret
        /// position. Input rejected by IsSymbolValid is simply swallowed.
        /// </summary>
        public void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            bool validInput = IsSymbolValid(this.Mask, e.Text);

            e.Handled = !validInput;
            if (validInput)
            {
                int iCaretIdx = textBox.CaretIndex;
                string strValue = textBox.Text;
                bool determiner = false;
                int selectionLength = 0;
                // A selection is first removed from the working copy and the caret moved to its
                // start, so typed text replaces the selection.
                if (textBox.SelectionLength > 0)
                {
                    strValue = strValue.Substring(0, textBox.SelectionStart) + strValue.Substring(textBox.SelectionStart + textBox.SelectionLength);
                    iCaretIdx = textBox.SelectionStart;
                }
                // For a decimal separator, any existing separator is removed so at most one
                // remains, and the caret shifts left for each removed separator that stood before
                // it.
                if (e.Text == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
                {
                    while (true)
                    {
                        int idx = strValue.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        if (idx == -1)
                        {
                            break;
                        }
                        strValue = strValue.Substring(0, idx) + strValue.Substring(idx + 1);
                        if (iCaretIdx > idx)
                        {
                            iCaretIdx -= 1;
                        }
                    }
                    // A 0 is put in front when the caret is at the start or just after a leading
                    // negative sign, so the separator will follow a digit.
                    if (iCaretIdx == 0)
                    {
                        strValue = "0" + strValue;
                        iCaretIdx += 1;
                    }
                    else if (iCaretIdx == 1 && string.Empty + strValue[0] == NumberFormatInfo.CurrentInfo.NegativeSign)
                    {
                        strValue = NumberFormatInfo.CurrentInfo.NegativeSign + "0" + strValue.Substring(1);
                        iCaretIdx += 1;
                    }
                    // At the end of the text, the separator and a trailing 0 are appended here.
                    // That 0 is left selected so the next digit replaces it.
                    if (iCaretIdx == strValue.Length)
                    {
                        selectionLength = 1;
                        determiner = true;
                        strValue = strValue + NumberFormatInfo.CurrentInfo.NumberDecimalSeparator + "0";
                        iCaretIdx += 1;
                    }
                }
                else if (e.Text == NumberFormatInfo.CurrentInfo.NegativeSign)
                {
                    // The negative sign toggles: when the text already has one, all are removed
                    // and the caret moves left one place; otherwise it is put in front and the
                    // caret moves right. For example, 12 with the caret at the end becomes -12
                    // with the caret still after the 2.
                    determiner = true;
                    if (textBox.Text.Contains(NumberFormatInfo.CurrentInfo.NegativeSign))
                    {
                        strValue = strValue.Replace(NumberFormatInfo.CurrentInfo.NegativeSign, string.Empty);
                        if (iCaretIdx != 0)
                        {
                            iCaretIdx -= 1;
                        }
                    }
                    else
                    {
                        strValue = NumberFormatInfo.CurrentInfo.NegativeSign + textBox.Text;
                        iCaretIdx += 1;
                    }
                }
                // Any other accepted text, normally a digit, is inserted at the caret, which then
                // moves past it.
                if (!determiner)
                {
                    strValue = strValue.Substring(0, iCaretIdx) + e.Text + ((iCaretIdx < textBox.Text.Length) ? strValue.Substring(iCaretIdx) : string.Empty);
                    iCaretIdx += 1;
                }
                try
                {
                    // The result is clamped to the limits. With the default range, typing 9 after
                    // 9999 gives 99999, which is written back as 10000; with a minimum of 0, -12
                    // becomes 0.
                    int newValue = Convert.ToInt32(strValue);
                    int val = ValidateLimits(this.MinimumValue, this.MaximumValue, newValue);
                    if (newValue != val)
                    {
                        strValue = val.ToString();
                    }
                    else if (newValue == 0 && !strValue.Contains(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                    {
                        strValue = "0";
                    }
                }
                catch
                {
                    // Text that Convert.ToInt32 rejects, or that overflows Int32, is replaced by
                    // 0.
                    strValue = "0";
                }
                // Leading zeros not followed by the decimal separator are dropped, moving the
                // caret left with each; typing 5 after 0 gives 05, then 5 with the caret at 1.
                while (strValue.Length > 1 && strValue[0] == '0' && string.Empty + strValue[1] != NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
                {
                    strValue = strValue.Substring(1);
                    if (iCaretIdx > 0)
                    {
                        iCaretIdx -= 1;
                    }
                }
                // The same stripping applies to zeros right after a leading negative sign, so -05
                // becomes -5.
                while (strValue.Length > 2 && string.Empty + strValue[0] == NumberFormatInfo.CurrentInfo.NegativeSign && strValue[1] == '0' && string.Empty + strValue[2] != NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
                {
                    strValue = NumberFormatInfo.CurrentInfo.NegativeSign + strValue.Substring(2);
                    if (iCaretIdx > 1)
                    {
                        iCaretIdx -= 1;
                    }
                }
                // Stripping and clamping can shorten the text, so the caret is kept within it.
                if (iCaretIdx > strValue.Length)
                {
                    iCaretIdx = strValue.Length;
                }

                textBox.Text = strValue;
                textBox.CaretIndex = iCaretIdx;
                textBox.SelectionStart = iCaretIdx;
                textBox.SelectionLength = selectionLength;
                // Marked handled so the TextBox does not insert the original character on top of
                // the text just written.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Returns empty for null or empty input. Under Integer it returns the trimmed text when it
        /// parses as Int64, and under Decimal when it parses as a double; a failed parse gives
        /// empty. For any other mask the trimmed text comes back unchanged.
        /// </summary>
        private string ValidateValue(MaskType mask, string value, int min, int max)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            value = value.Trim();
            MaskType maskType = mask;
            switch (maskType)
            {
                case MaskType.Integer:
                    try
                    {
                        Convert.ToInt64(value);
                        return value;
                    }
                    catch
                    {
                        return string.Empty;
                    }
                case MaskType.Decimal:
                    try
                    {
                        Convert.ToDouble(value);
                        return value;
                    }
                    catch
                    {
                        return string.Empty;
                    }
            }
            return value;
        }
        /// <summary>
        /// Returns min when value is below it, max when above it, and value otherwise; with min 0
        /// and max 10000, -3 gives 0 and 20000 gives 10000.
        /// </summary>
        private int ValidateLimits(int min, int max, int value)
        {
            if (!min.Equals(double.NaN) && value < min)
            {
                return min;
            }
            if (!max.Equals(double.NaN) && value > max)
            {
                return max;
            }
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return 1;
            }
            return value;
        }

        #region Command

        public static RoutedCommand IncreaseCommand
        {
            get { return m_increaseCommand; }
        }
        public static RoutedCommand DecreaseCommand
        {
            get { return m_decreaseCommand; }
        }

        /// <summary>
        /// The command bindings sit on this class, but the Up and Down gestures are bound on
        /// TextBox as a class. Pressing them in any TextBox therefore issues the command, which
        /// routes up to an enclosing PrintPhotoComboBox, so the template's text box steps the
        /// value.
        /// </summary>
        private static void InitializeCommands()
        {
            m_increaseCommand = new RoutedCommand("IncreaseCommand", m_typeofThis);
            CommandManager.RegisterClassCommandBinding(m_typeofThis, new CommandBinding(m_increaseCommand, OnIncreaseCommand));
            CommandManager.RegisterClassInputBinding(typeof(TextBox), new InputBinding(m_increaseCommand, new KeyGesture(Key.Up)));

            m_decreaseCommand = new RoutedCommand("DecreaseCommand", m_typeofThis);
            CommandManager.RegisterClassCommandBinding(m_typeofThis, new CommandBinding(m_decreaseCommand, OnDecreaseCommand));
            CommandManager.RegisterClassInputBinding(typeof(TextBox), new InputBinding(m_decreaseCommand, new KeyGesture(Key.Down)));
        }
        /// <summary>
        /// The sender is the control whose class binding caught the command; any other sender is
        /// ignored.
        /// </summary>
        private static void OnIncreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            PrintPhotoComboBox numericUpDown = sender as PrintPhotoComboBox;
            if (numericUpDown != null)
            {
                numericUpDown.m_IsValueChanged = true;
                numericUpDown.OnIncrease();
            }
        }
        private static void OnDecreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            PrintPhotoComboBox numericUpDown = sender as PrintPhotoComboBox;
            if (numericUpDown != null)
            {
                numericUpDown.m_IsValueChanged = true;
                numericUpDown.OnDecrease();
            }
        }


        /// <summary>
        /// Value goes through CoerceValue, so stepping past a limit stops at it: at 10000 with step
        /// 1 and the default maximum, Value stays 10000.
        /// </summary>
        protected virtual void OnIncrease()
        {
            Value += ValueChangeOnTime;

        }
        protected virtual void OnDecrease()
        {
            Value -= ValueChangeOnTime;

        }
        /// <summary>
        /// Any accepts all text. Integer accepts the negative sign, and Decimal also the decimal
        /// separator. Both otherwise accept only strings made entirely of digits, and any other
        /// mask rejects everything.
        /// </summary>
        private bool IsSymbolValid(MaskType mask, string str)
        {
            switch (mask)
            {
                case MaskType.Any:
                    return true;
                case MaskType.Integer:
                    if (str == NumberFormatInfo.CurrentInfo.NegativeSign)
                    {
                        return true;
                    }
                    break;
                case MaskType.Decimal:
                    if (str == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator || str == NumberFormatInfo.CurrentInfo.NegativeSign)
                    {
                        return true;
                    }
                    break;
            }
            if (mask.Equals(MaskType.Integer) || mask.Equals(MaskType.Decimal))
            {
                // An empty string contains no non-digit, so it passes for Integer and Decimal.
                foreach (char c in str)
                {
                    if (!char.IsDigit(c))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        #endregion


        #region Dependency Properties

        /// <summary>
        /// ValueProperty Dependency Property
        /// </summary>
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty ValueStringProperty;

        /// <summary>
        /// MinimumValueProperty Dependency Property
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty;

        /// <summary>
        /// MaximumValueProperty Dependency Property
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty;

        /// <summary>
        /// ValueChangeOnTimeProperty Dependency Property
        /// </summary>
        public static readonly DependencyProperty ValueChangeOnTimeProperty;

        /// <summary>
        /// MaskProperty Dependency Property
        /// </summary>
        public static readonly DependencyProperty MaskProperty;

        #endregion


        #region Routed Events

        public static readonly RoutedEvent ValueChangedEvent;
        public event RoutedPropertyChangedEventHandler<int> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        #endregion


        #region Private Members
        /// <summary>
        /// Set to true by the step commands and by a click on the text area.
        /// </summary>
        public bool m_IsValueChanged;


        private static readonly System.Type m_typeofThis;
        private static RoutedCommand m_increaseCommand;
        private static RoutedCommand m_decreaseCommand;
        #endregion

        #region Event Overrides
        /// <summary>
        /// Focuses the control when keyboard focus is outside it, keeping any earlier Handled
        /// state.
        /// </summary>
        private static void OnMouseDownThunk(object sender, MouseButtonEventArgs e)
        {
            PrintPhotoComboBox NumericUpDown = (PrintPhotoComboBox)sender;
            if (!NumericUpDown.IsKeyboardFocusWithin)
            {
                e.Handled = NumericUpDown.Focus() || e.Handled;
            }
            // A click whose source's string form ends in TextBoxView, the text box's text area,
            // focuses the text box and selects all of its text so typing replaces it.
            if (e.OriginalSource.ToString().EndsWith("TextBoxView"))
            {
                NumericUpDown.m_IsValueChanged = true;
                NumericUpDown.EditableTextBox.Focus();
                NumericUpDown.EditableTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Invalid pasted data is swapped for an empty text object; Handled stays false, so the
        /// paste goes on with nothing to insert.
        /// </summary>
        private static void OnDataObjectPasting(object sender, DataObjectPastingEventArgs e)
        {

            if (!IsDataValid(e.DataObject))
            {
                DataObject defaultDataObject = new DataObject();
                defaultDataObject.SetText(string.Empty);
                e.DataObject = defaultDataObject;
                e.Handled = false;
            }
        }
        /// <summary>
        /// Valid only for text that parses as an Int32 greater than 0: 12 passes, while 0, -3, 1.5,
        /// blank text or non-text data are rejected.
        /// </summary>
        private static bool IsDataValid(IDataObject data)
        {
            bool flag = false;
            if (data != null)
            {
                string pastedText = data.GetData(DataFormats.Text) as string;
                if (!string.IsNullOrEmpty(pastedText == null ? null : pastedText.Trim()))
                {
                    int result = -1;
                    if (int.TryParse(pastedText, out result))
                    {
                        if (result > 0)
                        {
                            flag = true;
                        }
                    }
                }
            }
            return flag;
        }


        private void EditableTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the key-up of Delete is marked handled; the key-down still passes through
            // PreviewKeyDown.
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only top-row and keypad digits, Backspace, Left, Right, Up, Down and Delete get through.
        /// Every other key, including Tab and Enter, is marked handled.
        /// </summary>
        private void EditableTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //数字键盘
            if (!(e.Key >= Key.D0 && e.Key <= Key.D9) && !(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                if (e.Key != Key.Back && e.Key != Key.Right && e.Key != Key.Left && e.Key != Key.Delete && e.Key != Key.Up && e.Key != Key.Down)
                {
                    e.Handled = true;
                }
            }

        }

        /// <summary>
        /// Raised from the text-changed handler whenever the text box text parses as 0.
        /// </summary>
        public event RoutedEventHandler ZeroValue
        {
            add { AddHandler(ZeroValueEvent, value); }
            remove { RemoveHandler(ZeroValueEvent, value); }
        }
        public static readonly RoutedEvent ZeroValueEvent;
        /// <summary>
        /// Empty text is replaced with "1", which re-enters this handler once. Any other text that
        /// does not parse as an Int32 is left alone. A value of 0 raises ZeroValue.
        /// </summary>
        private void EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = 1.ToString();
                return;
            }
            int curVal;
            if (!int.TryParse(textBox.Text, out curVal))
            {
                return;
            }

            if (curVal == 0)
            {
                RoutedEventArgs args = new RoutedEventArgs(PrintPhotoComboBox.ZeroValueEvent);
                this.RaiseEvent(args);
            }
        }

        #endregion
    }
}
