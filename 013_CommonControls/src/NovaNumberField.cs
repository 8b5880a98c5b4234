/*
 * A WPF text box for decimal numbers that keeps a decimal Value and its Text in step. It limits
 * typing to digits, one decimal point and an optional leading minus sign, and steps the number by
 * ValueModifyRange from the mouse wheel, the Up and Down keys and two template buttons. Keystrokes
 * are filtered in two stages: OnPreviewKeyDown rejects keys by whitelist, number type and digit
 * limits, then the text-input handlers reject characters. Typed text becomes Value only when the
 * edit is committed, on Enter, on loss of focus or on a mouse press elsewhere in the host window,
 * and the Value change callback in turn rewrites Text. IsOutRange is recomputed on every text
 * change and after each commit, while VerifyMode and IsChangeWhenNotInRange decide whether
 * out-of-range input is clamped or only flagged.
 */
using Common.Params;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Commom.Helper;
using Common.Public.Enums;

namespace Common.Controls
{
    /// <summary>
    /// Implements IDisposable so an owner can detach the handlers wired in the constructor and in
    /// Loaded; the host window subscription is also removed on Unloaded.
    /// </summary>
    [ToolboxItem(true)]
    public class NovaNumberField : TextBox, IDisposable
    {
        /// <summary>
        /// When true, TextBox_PreviewTextInput lets typed text containing a minus sign through;
        /// otherwise that handler rejects '-'. OnPreviewKeyDown applies its own NumType rule to the
        /// minus key before this one is consulted.
        /// </summary>
        public static readonly DependencyProperty IsAllowToMinusProperty =
    DependencyProperty.Register("IsAllowToMinus", typeof(bool), typeof(NovaNumberField));

        /// <summary>
        /// Set right after Enter commits, so the focus loss that may follow does not commit a
        /// second time; cleared by any text change, by the pointer entering the control and by each
        /// commit.
        /// </summary>
        private bool isEnter = false;
        /// <summary>
        /// The window whose PreviewMouseDown is subscribed, kept so the subscription can be removed
        /// on reload, on Unloaded or in Dispose.
        /// </summary>
        System.Windows.Window _hostWindow;

        /// <summary>
        /// A plain CLR property rather than a dependency property, so changing it raises no
        /// notification and it cannot be the target of a binding.
        /// </summary>
        [Bindable(true), Category("NovaAttributes")]
        public Visibility MajorVisibility { get; set; } = Visibility.Hidden;

        #region Fix

        bool useDpFlag = true;

        #endregion Fix

        public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(NovaNumberField));

        public static readonly DependencyProperty HeardProperty =
        DependencyProperty.Register("Heard", typeof(string), typeof(NovaNumberField));

        public static readonly DependencyProperty TitleWidthProperty =
        DependencyProperty.Register("TitleWidth", typeof(int), typeof(NovaNumberField));

        public static readonly DependencyProperty TitleTipProperty =
        DependencyProperty.Register("TitleTip", typeof(string), typeof(NovaNumberField));

        public static readonly DependencyProperty TitleTipVisibilityProperty =
        DependencyProperty.Register("TitleTipVisibility", typeof(Visibility), typeof(NovaNumberField), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Read by CommitValueFromEdit: when true, a committed value outside MinValue..MaxValue is
        /// clamped in every VerifyMode; when false, only VerifyValue mode clamps and the other
        /// modes merely set IsOutRange.
        /// </summary>
        public static readonly DependencyProperty IsChangeWhenNotInRangeProperty =
        DependencyProperty.Register("IsChangeWhenNotInRange", typeof(bool), typeof(NovaNumberField), new PropertyMetadata(false));

        public static readonly DependencyProperty TitleHorizontalAlignmentProperty =
        DependencyProperty.Register("TitleHorizontalAlignment", typeof(HorizontalAlignment), typeof(NovaNumberField), new PropertyMetadata(HorizontalAlignment.Right));

        public static readonly DependencyProperty ToolTipTextProperty =
        DependencyProperty.Register("ToolTipText", typeof(string), typeof(NovaNumberField));

        /// <summary>
        /// Registered under the name txtWidth and exposed through the TxtWidth wrapper.
        /// </summary>
        public static readonly DependencyProperty txtWidthProperty =
        DependencyProperty.Register("txtWidth", typeof(int), typeof(NovaNumberField));

        public static readonly DependencyProperty NumTypeProperty =
            DependencyProperty.Register("NumType", typeof(EnumNumberTypes), typeof(NovaNumberField));

        /// <summary>
        /// A change of MaxValue re-runs the range check on the current Text through
        /// MaxValueCheckProperty.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
        DependencyProperty.Register("MaxValue", typeof(decimal), typeof(NovaNumberField),
        new FrameworkPropertyMetadata(MaxValueCheckProperty));

        public static readonly DependencyProperty MinValueProperty =
        DependencyProperty.Register("MinValue", typeof(decimal), typeof(NovaNumberField),
        new FrameworkPropertyMetadata(MinValueCheckProperty));

        /// <summary>
        /// Registered under the name PointLenth; the PointLength wrapper reads and writes it.
        /// </summary>
        public static readonly DependencyProperty PointLenthProperty =
        DependencyProperty.Register("PointLenth", typeof(int), typeof(NovaNumberField));

        [Bindable(true), Category("NovaAttributes")]
        public bool IsAllowToMinus
        {
            get { return (bool)GetValue(IsAllowToMinusProperty); }
            set { SetValue(IsAllowToMinusProperty, value); }
        }

        /// <summary>
        /// Caps both the total text length and the digits before the decimal point in
        /// OnPreviewKeyDown.
        /// </summary>
        public static readonly DependencyProperty NumberLengthProperty =
        DependencyProperty.Register("NumberLength", typeof(int), typeof(NovaNumberField));

        /// <summary>
        /// Every change of Value, whether through the wrapper, SetValue or a binding, runs
        /// MetaDataValueChanged, which rewrites Text; WPF skips the callback when the new value
        /// equals the old one, so 3.0 replacing 3 does not rewrite Text.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(decimal), typeof(NovaNumberField),
        new FrameworkPropertyMetadata(MetaDataValueChanged));

        /// <summary>
        /// Step for the wheel, the Up and Down keys and the add and reduce buttons; defaults to 1.
        /// </summary>
        public static readonly DependencyProperty ValueModifyRangeProperty =
        DependencyProperty.Register("ValueModifyRange", typeof(decimal), typeof(NovaNumberField), new PropertyMetadata(Decimal.One));

        public static readonly DependencyProperty IsErrorProperty =
        DependencyProperty.Register("IsError", typeof(bool), typeof(NovaNumberField));

        public static readonly DependencyProperty IsOutRangeProperty =
        DependencyProperty.Register("IsOutRange", typeof(bool), typeof(NovaNumberField));

        public static readonly DependencyProperty VerifyModeProperty =
        DependencyProperty.Register("VerifyMode", typeof(VerifyModeEnum), typeof(NovaNumberField));

        public static readonly DependencyProperty NumberFieldDescProperty =
        DependencyProperty.Register("NumberFieldDesc", typeof(string), typeof(NovaNumberField), new FrameworkPropertyMetadata((s, e) =>
        {
        }));

        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register("Unit", typeof(string), typeof(NovaNumberField));

        public static readonly DependencyProperty IsShowAddProperty =
            DependencyProperty.Register("IsShowAdd", typeof(Visibility), typeof(NovaNumberField));

        private static readonly Char[] allowedChars =
        { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9','-', '.' };

        /// <summary>
        /// Whitelist checked by OnPreviewKeyDown; any key not listed is marked handled there before
        /// it can act.
        /// </summary>
        private static readonly Key[] allowKeys =
        { Key.NumPad0, Key.NumPad1, Key.NumPad2, Key.NumPad3, Key.NumPad4,Key.Subtract,Key.OemMinus,Key.OemPeriod,
          Key.NumPad5, Key.NumPad6, Key.NumPad7, Key.NumPad8, Key.NumPad9,
          Key.Left, Key.Right, Key.Up, Key.Down, Key.Decimal, Key.Back,
          Key.D0, Key.D1, Key.D2, Key.D3, Key.D4, Key.D5, Key.D6, Key.D7, Key.D8, Key.D9,
          Key.Enter
        };

        static NovaNumberField()
        {
            // Makes WPF look up a default style keyed by NovaNumberField instead of reusing the
            // TextBox style.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NovaNumberField), new FrameworkPropertyMetadata(typeof(NovaNumberField)));
        }

        public NovaNumberField()
        {
            // Turns off the input method editor for this control, so text arrives as key presses
            // and text input that the filters below can inspect.
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(this, false);

            // MinValue is set before MaxValue because the MaxValue callback compares against both.
            // At this point Text is still empty, so that callback sets IsOutRange to true until
            // the later Text assignment of "0" clears it through OnTextChanged.
            this.MinValue = -99999;
            this.MaxValue = 999999;

            this.PointLength = 8;
            this.NumberLength = ConstValue.MaxLengthControls;

            if (String.IsNullOrWhiteSpace(this.Text))
            {
                // Value's registered default is already zero, so assigning zero raises no change
                // callback; Text is therefore written directly as well.
                this.Value = Decimal.Zero;
                this.Text = "0";
            }

            // LostFocus commits the typed text unless Enter has just committed it (see isEnter).
            this.LostFocus -= (NovaNumberField_LostFocus);
            this.LostFocus += new RoutedEventHandler(NovaNumberField_LostFocus);

            // Enter passes through the OnPreviewKeyDown override unhandled, so it reaches this
            // instance handler, which commits.
            this.PreviewKeyDown -= new KeyEventHandler(NovaNumberField_PreviewKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(NovaNumberField_PreviewKeyDown);
            this.MouseEnter -= MouseEnterEvent;
            this.MouseEnter += MouseEnterEvent;
            this.Value = Decimal.Zero;
            this.Text = "0";

            // The wheel steps Value only while this field has focus.
            this.MouseWheel -= NovaNumberField_MouseWheel;
            this.MouseWheel += NovaNumberField_MouseWheel;
            this.TitleTip = "";
            this.TitleWidth = 0;
            // The add and reduce buttons start visible.
            this.IsShowInching = Visibility.Visible;
            // Removes the default dashed focus rectangle.
            this.FocusVisualStyle = null;

            // 添加预览文本输入事件处理程序  
            this.PreviewTextInput -= TextBox_PreviewTextInput;
            // This instance handler runs after the OnPreviewTextInput override and is not called
            // once that override marks the input handled.
            this.PreviewTextInput += TextBox_PreviewTextInput;

            // Loaded and Unloaded attach and detach the host window's mouse-down hook that commits
            // on outside clicks.
            this.Loaded -= new RoutedEventHandler(NovaNumberField_Loaded);
            this.Loaded += new RoutedEventHandler(NovaNumberField_Loaded);

            this.Unloaded -= new RoutedEventHandler(NovaNumberField_Unloaded);
            this.Unloaded += new RoutedEventHandler(NovaNumberField_Unloaded);
        }
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // First text filter: input with any character other than a digit, '.' or '-' never
            // reaches the text.
            if (!IsTextAllowed(e.Text))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Returns false at the first character that is not a digit, '.' or '-'; empty text passes.
        /// char.IsDigit also accepts non-ASCII decimal digits, which the [^0-9.] pattern in
        /// TextBox_PreviewTextInput then rejects.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            foreach (char c in text)
            {
                if (!char.IsDigit(c) && c != '.' && c != '-')
                {
                    return false;
                }
            }
            return true;
        }

        private void MouseEnterEvent(Object sender, MouseEventArgs e)
        {
            // After Enter, moving the pointer over the control re-enables the commit on the next
            // LostFocus.
            this.isEnter = false;
        }

        private void NovaNumberField_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            NovaNumberField curTxt = sender as NovaNumberField;

            Decimal curValue;
            // Parses the text as shown rather than Value, so an uncommitted edit is the base of
            // the step; empty text counts as 0, and unparseable text such as '-' leaves the wheel
            // event unhandled.
            if (!Decimal.TryParse(string.IsNullOrEmpty(curTxt.Text) ? "0" : curTxt.Text, out curValue))
                return;

            // An unfocused field leaves the event unhandled for the elements around it.
            if (!this.IsFocused)
                return;

            // Stepping up happens only while a full step still fits: with MaxValue 10 and step 1,
            // 9 becomes 10 but 9.5 is left alone.
            if (e.Delta > 0 && curValue <= MaxValue - ValueModifyRange)
            {
                this.Value = curValue + ValueModifyRange;
            }
            else if (e.Delta < 0 && curValue > MinValue)
            {
                // The downward test only requires the value to be above MinValue, so with MinValue
                // 0, step 1 and text 0.5, Value is set to -0.5; for a signed NumType in
                // VerifyValue mode, the Value callback then shows 0 in Text.
                this.Value = curValue - ValueModifyRange;
            }

            // Marked handled whether or not the value changed, so a focused field consumes every
            // wheel turn whose text parses.
            e.Handled = true;
        }

        private void NovaNumberField_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after the control is moved or reloaded; the old subscription
            // is dropped first so no window calls this handler twice.
            if (_hostWindow != null)
            {
                _hostWindow.PreviewMouseDown -= OnHostWindowPreviewMouseDown;
                _hostWindow = null;
            }

            // GetWindow returns null when the control has no Window ancestor; then no hook is made
            // and only LostFocus and Enter commit.
            _hostWindow = Window.GetWindow(this);
            if (_hostWindow != null)
                _hostWindow.PreviewMouseDown += OnHostWindowPreviewMouseDown;
        }

        private void NovaNumberField_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the hook so the window's event no longer refers to this control once it has
            // left the tree.
            if (_hostWindow != null)
            {
                _hostWindow.PreviewMouseDown -= OnHostWindowPreviewMouseDown;
                _hostWindow = null;
            }
        }

        private void OnHostWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only an edit in progress, with keyboard focus inside this control, is committed.
            if (!this.IsKeyboardFocusWithin)
                return;

            var originalSource = e.OriginalSource as DependencyObject;
            // Presses that land inside this control keep editing. A Run is a text content element
            // rather than a visual, so it is never passed to IsAncestorOf, and a press on one
            // counts as outside.
            if (originalSource != null && !(originalSource is System.Windows.Documents.Run) && IsAncestorOf(originalSource))
                return;

            // A press on content that takes no focus leaves keyboard focus here, so LostFocus
            // would not run; this commits the edit in that case.
            CommitValueFromEdit();
        }

        private void NovaNumberField_LostFocus(object sender, RoutedEventArgs e)
        {
            // Enter has already committed this edit.
            if (isEnter)
                return;

            CommitValueFromEdit();
        }

        /// <summary>
        /// Turns the typed Text into Value. Each Value assignment goes through the wrapper, which
        /// normalises integral values and sets IsOutRange in VerifyDataType mode, and then through
        /// MetaDataValueChanged, which rewrites Text. Text is written again at the end so it
        /// matches Value even when Value did not change.
        /// </summary>
        private void CommitValueFromEdit()
        {
            // Drops trailing points so "12." parses and commits as 12; this assignment already
            // runs OnTextChanged.
            this.Text = this.Text.TrimEnd('.');
            NovaNumberField curTxt = this;

            Decimal value = 0;
            // TryParse uses the current culture; on failure the else branch below runs, and Text
            // is later reset to the current Value.
            if (Decimal.TryParse(this.Text,out value))
            {
                // In VerifyValue mode the typed number is clamped before it reaches Value: with
                // MinValue 0, "-4" gives Value 0 and Text "0".
                if (value < this.MinValue && VerifyMode == VerifyModeEnum.VerifyValue)
                {
                    curTxt.Value = MinValue;
                    curTxt.Text = MinValue.ToString();
                }
                else
                {
                    if (value > this.MaxValue && VerifyMode == VerifyModeEnum.VerifyValue)
                    {
                        curTxt.Value = MaxValue;
                        curTxt.Text = MaxValue.ToString();
                    }
                    else
                    {
                        // Other modes, and in-range input, store the number unchanged.
                        curTxt.Value = Convert.ToDecimal(value);
                    }
                }

                if (IsChangeWhenNotInRange == false)
                {
                    if (VerifyMode == VerifyModeEnum.VerifyValue)
                    {
                        if (curTxt.Value < this.MinValue)
                            curTxt.Value = MinValue;

                        if (curTxt.Value > this.MaxValue)
                            curTxt.Value = MaxValue;
                    }
                    else
                    {
                        // Modes other than VerifyValue keep an out-of-range Value and only flag
                        // it.
                        if (curTxt.Value < this.MinValue || curTxt.Value > this.MaxValue)
                        {
                            this.IsOutRange = true;
                        }
                        else
                            this.IsOutRange = false;
                    }
                }
                else
                {
                    //是否自动将输入框的值改变在范围之内                
                    if (curTxt.Value < this.MinValue)
                    {
                        // With IsChangeWhenNotInRange set, Value is forced into range in every
                        // VerifyMode.
                        curTxt.Value = MinValue; ;
                    }
                    else if (curTxt.Value > this.MaxValue)
                    {
                        curTxt.Value = MaxValue;
                    }
                    else
                    {
                        // Reached when Value is in range but the typed number was not, because an
                        // earlier step already clamped it; Text is rewritten to match.
                        if (value < curTxt.MinValue || value > curTxt.MaxValue)
                        {
                            this.Text = curTxt.Value.ToString();
                        }
                    }
                }
            }
            else
            {
                // Unparseable text such as "-" flags IsOutRange unless automatic range correction
                // is on.
                if (IsChangeWhenNotInRange == false)
                {
                    this.IsOutRange = true;
                }
            }

            isEnter = false;

            // Text always ends up as Value's string: unparseable input reverts to the last
            // committed Value, and a typed "3.00" shows as "3" because the wrapper floored the
            // integral value.
            curTxt.Text = curTxt.Value.ToString();

            if (VerifyMode == VerifyModeEnum.VerifyValue)//假如是需要验证值，则显示为ok
            {
                Decimal val = 0;
                // In VerifyValue mode the flag is cleared once the final Text is in range.
                if (Decimal.TryParse(this.Text,out val) && val >= this.MinValue && val <= this.MaxValue)
                {
                    this.IsOutRange = false;
                }
            }

            // Moves the caret to the end of the rewritten text.
            SelectionStart = this.Text.Length; //重置光标位置到末尾
        }

        private void NovaNumberField_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Commits through the LostFocus handler while isEnter is still false, then sets
                // isEnter so the focus loss that may follow is skipped.
                NovaNumberField_LostFocus(sender, null);

                isEnter = true;
            }
        }

        private void OnEnter(object sender, KeyEventArgs e)
        {
            NovaNumberField curTxt = sender as NovaNumberField;

            if (curTxt != null)
            {
                decimal intValue = 0;
                if (Decimal.TryParse(this.Text,out intValue))
                {
                    if (intValue < this.MinValue)
                    {
                        intValue = this.MinValue;
                    }
                    if (intValue > this.MaxValue)
                    {
                        intValue = this.MaxValue;
                    }
                    curTxt.Value = intValue;
                    this.Text = intValue.ToString();
                }
            }
        }

        #region 宽度

        public int TxtWidth
        {
            get
            {
                return (int)GetValue(txtWidthProperty);
            }
            set
            {
                SetValue(txtWidthProperty, value);
            }
        }

        #endregion 宽度

        #region 标题

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }

            set
            {
                SetValue(TitleProperty, value);
            }
        }

        #endregion 标题

        #region 标题头部(前缀)

        public string Heard
        {
            get
            {
                return (string)GetValue(HeardProperty);
            }

            set
            {
                SetValue(HeardProperty, value);
            }
        }


        #endregion 标题头部(前缀)

        #region Title的宽度

        public int TitleWidth
        {
            get
            {
                return (int)GetValue(TitleWidthProperty);
            }

            set
            {
                SetValue(TitleWidthProperty, value);
            }
        }

        #endregion Title的宽度

        #region 鼠标移动显示tip提示

        public string TitleTip
        {
            get
            {
                return (string)GetValue(TitleTipProperty);
            }

            set
            {
                SetValue(TitleTipProperty, value);
            }
        }

        #endregion 鼠标移动显示tip提示

        #region tip提示是否可见

        /// <summary>
        /// TitleTip是否可见，默认为Collapsed
        /// </summary>
        public Visibility TitleTipVisibility
        {
            get
            {
                return (Visibility)GetValue(TitleTipVisibilityProperty);
            }

            set
            {
                SetValue(TitleTipVisibilityProperty, value);
            }
        }

        #endregion tip提示是否可见

        #region 当数值不在范围内时，是否自动改变其值

        /// <summary>
        /// 当数值不在范围内时，是否自动改变其值
        /// 如为true，则当输入框里的值不在范围内时，自动改变其值，使值在范围内
        /// ，如设置为true，则这个IsOutRange为false
        /// </summary>
        public bool IsChangeWhenNotInRange
        {
            get
            {
                return (bool)GetValue(IsChangeWhenNotInRangeProperty);
            }

            set
            {
                SetValue(IsChangeWhenNotInRangeProperty, value);
            }
        }

        #endregion 当数值不在范围内时，是否自动改变其值

        #region 标题水平对齐

        public HorizontalAlignment TitleHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(TitleHorizontalAlignmentProperty);
            }

            set
            {
                SetValue(TitleHorizontalAlignmentProperty, value);
            }
        }

        #endregion 标题水平对齐

        #region ToolTipText

        public string ToolTipText
        {
            get
            {
                return (string)GetValue(ToolTipTextProperty);
            }

            set
            {
                SetValue(ToolTipTextProperty, value);
            }
        }

        #endregion ToolTipText

        #region 是否超出范围

        /// <summary>
        /// Set by OnTextChanged on every edit, by MaxValueCheckProperty, by the Value wrapper in
        /// VerifyDataType mode and by CommitValueFromEdit; true also covers empty or unparseable
        /// text.
        /// </summary>
        public bool IsOutRange
        {
            get
            {
                return (bool)GetValue(IsOutRangeProperty);
            }

            set
            {
                SetValue(IsOutRangeProperty, value);
            }
        }

        #endregion 是否超出范围

        #region 是否错误

        /// <summary>
        /// 标注输入的值是否错误
        /// </summary>
        public bool IsError
        {
            get
            {
                return (bool)GetValue(IsErrorProperty);
            }

            set
            {
                SetValue(IsErrorProperty, value);
            }
        }

        #endregion 是否错误

        #region 校验模式

        /// <summary>
        /// 校验模式为VerifyModeEnum.VerifyValue时，只要输入框在边界值中，才显示为Ok,如果在边界外。则显示为no
        /// 校验模式为VerifyModeEnum.VerifyDataType时，只要输入框的数值是整数或分数，就显示为Ok，否则显示为No
        /// 默认校验模式为VerifyModeEnum.VerifyValue
        /// </summary>
        public VerifyModeEnum VerifyMode
        {
            // VerifyValue mode clamps in CommitValueFromEdit and MetaDataValueChanged;
            // VerifyDataType mode flags the range in the Value wrapper instead.
            get
            {
                return (VerifyModeEnum)GetValue(VerifyModeProperty);
            }
            set
            {
                SetValue(VerifyModeProperty, value);
            }
        }

        #endregion 校验模式

        #region 描述

        /// <summary>
        ///描述
        /// </summary>
        public string NumberFieldDesc
        {
            get
            {
                return (string)GetValue(NumberFieldDescProperty);
            }

            set
            {
                SetValue(NumberFieldDescProperty, value);
            }
        }

        #endregion 描述

        #region 获取设置该控件的类型

        [Bindable(true), Category("NovaAttributes")]
        public EnumNumberTypes NumType
        {
            // Read by OnPreviewKeyDown to block the point for integer types and the minus key for
            // PositiveFraction and UnsignedInterger, and by MetaDataValueChanged to show absolute
            // values for the unsigned types.
            get { return (EnumNumberTypes)GetValue(NumTypeProperty); }
            set { SetValue(NumTypeProperty, value); }
        }

        #endregion 获取设置该控件的类型

        #region 获取单位

        [Bindable(true), Category("NovaAttributes")]
        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        #endregion 获取单位

        #region 获取和设置该控件输入最大值

        [Bindable(true), Category("NovaAttributes")]
        public decimal MaxValue
        {
            get { return (decimal)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        #endregion 获取和设置该控件输入最大值

        #region 获取和设置该控件输入最小值

        [Bindable(true), Category("NovaAttributes")]
        public decimal MinValue
        {
            get { return (decimal)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        #endregion 获取和设置该控件输入最小值

        #region 获取和设置值

        [Bindable(true), Category("NovaAttributes")]
        public decimal Value
        {
            get
            {
                return (decimal)GetValue(ValueProperty);
            }
            set
            {
                // This range check runs only for assignments through this wrapper; SetValue calls
                // and bindings bypass it.
                if (VerifyMode == VerifyModeEnum.VerifyDataType)
                {
                    if (value > MaxValue || value < MinValue)
                        IsOutRange = true;
                    else
                        IsOutRange = false;
                }

                // An integral value such as 3.00 is replaced by its floor, which carries no
                // fractional zeros, so it displays as 3.
                if (Decimal.Floor(value) == value)
                {
                    value = Decimal.Floor(value);
                }

                // Triggers MetaDataValueChanged when the value differs from the current one.
                SetValue(ValueProperty, value);
            }
        }

        #endregion 获取和设置值

        #region 获取和设置输入值的增减范围

        [Bindable(true), Category("NovaAttributes")]
        public decimal ValueModifyRange
        {
            get { return (decimal)GetValue(ValueModifyRangeProperty); }
            set { SetValue(ValueModifyRangeProperty, value); }
        }

        #endregion 获取和设置输入值的增减范围

        #region 设置输入数据的整数位长度

        [Bindable(true), Category("NovaAttributes")]
        public int NumberLength
        {
            get { return (int)GetValue(NumberLengthProperty); }
            set { SetValue(NumberLengthProperty, value); }
        }

        #endregion 设置输入数据的整数位长度

        #region 设置小数点后的位数

        [Bindable(true), Category("NovaAttributes")]
        public int PointLength
        {
            // Limits the digits after the point once the text contains one.
            get { return (int)GetValue(PointLenthProperty); }
            set { SetValue(PointLenthProperty, value); }
        }

        #endregion 设置小数点后的位数

        #region 增减按钮是否显示

        public Visibility IsShowInching
        {
            get
            {
                // Backed by IsShowAddProperty; the constructor sets it to Visible.
                return (Visibility)GetValue(IsShowAddProperty);
            }
            set
            {
                SetValue(IsShowAddProperty, value);
            }
        }

        #endregion 增减按钮是否显示

        #region 重写事件

        /// <summary>
        /// Class-level key filter that runs before the instance PreviewKeyDown handlers. Enter is
        /// left for NovaNumberField_PreviewKeyDown; every other key passes a length limit, the
        /// whitelist, rules for the point and minus keys and digit-count limits, then Up and Down
        /// step the value.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
            }
            else
            {
                // Once the text has NumberLength characters, every key except Backspace is
                // swallowed unless text is selected; with a selection, the whitelist and the rules
                // below are skipped and only the Up and Down stepping still applies.
                if (e.Key != Key.Back && this.Text.Length >= this.NumberLength)
                {
                    if (this.SelectionLength == 0)
                        e.Handled = true;
                }
                else
                {
                    //过滤输入的字符
                    if (!allowKeys.Contains(e.Key))
                    {
                        // Keys outside allowKeys, such as letters, Tab, Delete, Home and End, are
                        // marked handled here.
                        e.Handled = true;
                    }
                    else
                    {
                        //只能输入一个小数点
                        if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)  //添加数字小键盘的小数点
                        {
                            // Integer NumTypes never take a point; for the others a point is
                            // refused on empty text and whenever another point would remain after
                            // the keystroke.
                            if (this.NumType == EnumNumberTypes.UnsignedInterger || this.NumType == EnumNumberTypes.SignedInterger)//整数
                            {
                                e.Handled = true;
                            }
                            else
                            {
                                if (this.Text.Length == 0)//第一个字符不能为“.”
                                {
                                    e.Handled = true;
                                }

                                else if (this.Text.Count(x => x == '.') > 0)
                                {
                                    if (SelectionLength > 0)
                                    {
                                        // With a selection, the point passes only if the selection
                                        // holds every existing point: in "1.5" with ".5" selected
                                        // the count is 1 - 1 = 0, so the key passes.
                                        if (this.Text.Count(x => x == '.') - this.SelectedText.Count(x => x == '.') > 0)
                                        {
                                            e.Handled = true;
                                        }
                                    }
                                    else
                                    {
                                        e.Handled = true;
                                    }
                                }
                                else if (this.Text.Count(x => x == '.') == 0)
                                {
                                    e.Handled = false;
                                }
                            }
                        }

                        //只能输入一个减号
                        else if (e.Key == Key.Subtract || e.Key == Key.OemMinus)
                        {
                            // Unsigned NumTypes refuse the minus key. The others accept it only
                            // with the caret at position 0, and only if no '-' would remain after
                            // the selection is replaced; TextBox_PreviewTextInput still needs
                            // IsAllowToMinus to let the character in.
                            if (this.NumType == EnumNumberTypes.PositiveFraction || this.NumType == EnumNumberTypes.UnsignedInterger)//正分数，正整数 不能带负号
                            {
                                e.Handled = true;
                            }
                            else
                            {
                                if (this.SelectionStart > 0)
                                {
                                    e.Handled = true;
                                }
                                else if (this.Text?.Count(c => c == '-') > 0 && this.SelectedText?.Count(c => c == '-') == 0)
                                {
                                    e.Handled = true;
                                }
                            }
                        }
                        else  //只能输入数字
                        {
                            // With a point in the text, the caret position decides which limit
                            // applies: at or before the point, the integer part must be shorter
                            // than NumberLength; after it, the fraction must be shorter than
                            // PointLength. With PointLength 2, a digit typed after the point in
                            // "3.14" is refused.
                            if (this.Text.Contains('.'))
                            {
                                // Left and Right always move the caret, whatever the digit counts.
                                if (e.Key != Key.Left && e.Key != Key.Right)
                                {
                                    var strs = this.Text.Split('.');
                                    var index = this.Text.IndexOf('.');

                                    if (index >= this.SelectionStart)
                                    {
                                        if (strs.First().Count() >= this.NumberLength && e.Key != Key.Back)
                                        {
                                            //整数位已满
                                            e.Handled = true;
                                        }
                                    }
                                    else
                                    {
                                        if (strs.Last().Count() >= this.PointLength && e.Key != Key.Back)
                                        {
                                            //小数位已满
                                            e.Handled = true;
                                        }
                                    }
                                }
                            }
                            //不能输入多个前导0
                            else if (e.Key == Key.NumPad0 || e.Key == Key.D0)
                            {
                                // Only the exact text "0" refuses another zero, so "00" cannot be
                                // typed from "0".
                                if (this.Text.Count() == 1 && this.Text[0] == '0')
                                {
                                    e.Handled = true;
                                }
                            }
                        }
                    }
                }

                try
                {
                    //UpDown
                    if (e.Key == Key.Up && !string.IsNullOrWhiteSpace(this.Text))
                    {
                        // Convert.ToDecimal throws on text such as "-" or "."; the empty catch
                        // then leaves the key unhandled and the value unchanged.
                        var val = Convert.ToDecimal(this.Text);
                        SetNumAdd(val);
                        e.Handled = true;
                    }

                    if (e.Key == Key.Down && !string.IsNullOrWhiteSpace(this.Text))
                    {
                        var val = Convert.ToDecimal(this.Text);
                        SetNumReduce(val);
                        e.Handled = true;
                    }
                }
                catch
                {
                }
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (Text.Length == 1 && Text[0] == '.')
            {
                e.Handled = true;
            }
            else if (useDpFlag && !String.IsNullOrEmpty(Text))
            {
                if (Text.Last() == '.' && Text.Length > 1)
                {
                    e.Handled = false;
                }
            }

            // Every text change, typed or written by code, recomputes IsOutRange from the text
            // alone, and empty or unparseable text such as "-" counts as out of range.
            decimal val = 0;

            if (!String.IsNullOrEmpty(Text) && decimal.TryParse(Text, out val))
            {
                if (val < this.MinValue || val > this.MaxValue)
                {
                    this.IsOutRange = true;
                }
                else
                    this.IsOutRange = false;
            }
            else
                this.IsOutRange = true;

            // Any edit after Enter allows the next LostFocus to commit again.
            this.isEnter = false;
            base.OnTextChanged(e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Runs Init each time a template is applied, so the template's buttons get wired.
            Init();
        }

        /// <summary>
        /// Applies the same text-based range rule as OnTextChanged after MaxValue changes, so
        /// IsOutRange follows the new bound without any edit.
        /// </summary>
        private static void MaxValueCheckProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NovaNumberField curTxt = d as NovaNumberField;

            decimal value = 0;
            if (!String.IsNullOrEmpty(curTxt.Text) && decimal.TryParse(curTxt.Text, out value))
            {
                if (value < curTxt.MinValue || value > curTxt.MaxValue)
                {
                    curTxt.IsOutRange = true;
                }
                else
                    curTxt.IsOutRange = false;
            }
            else
                curTxt.IsOutRange = true;
        }

        private static void MinValueCheckProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NovaNumberField curTxt = d as NovaNumberField;
        }

        //增加按钮点击
        private void Child_Click(object sender, RoutedEventArgs e)
        {
            // Steps from the committed Value, not from Text, so digits typed but not yet committed
            // are ignored; UpButtonClick is raised even when no step fits below MaxValue and
            // nothing changes.
            SetNumAdd(Value);

            OnUpButtonClick();
        }

        //减少按钮的点击
        private void Child_Click1(object sender, RoutedEventArgs e)
        {
            // Mirror of the add button: steps down from Value and raises DownButtonClick whether
            // or not the value changed.
            SetNumReduce(Value);

            OnDownButtonClick();
        }

        private void CheckValueKeyDown(KeyEventArgs args)
        {
            char charKey = ConvertKeyToChar(args.Key);

            if (allowedChars.Contains(charKey) && this.Text.Length > 1 && this.SelectionLength > 0)
            {
                string str = this.Text.Insert(this.SelectionStart, charKey.ToString());

                decimal val = 0;
                Decimal.TryParse(str,out val);
                this.Value = val;
                args.Handled = true;
                Console.WriteLine($"buffer:{str} value:{this.Value}");
            }
        }

        /// <summary>
        /// Reflects a new Value into Text by writing Text only. The number is round-tripped through
        /// its string and TryParse, which leaves 0 if parsing fails.
        /// </summary>
        private static void MetaDataValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            NovaNumberField myTextBox = (NovaNumberField)dependencyObject;
            String value = dependencyPropertyChangedEventArgs.NewValue.ToString();
            decimal result;
            result = 0;
            decimal.TryParse(value, out result);

            if (myTextBox.NumType == EnumNumberTypes.UnsignedInterger || myTextBox.NumType == EnumNumberTypes.PositiveFraction)//unsigned number
            {
                // Unsigned NumTypes show the absolute value: a Value of -3 is shown as 3.
                result = Math.Abs(result);
            }
            if (myTextBox.VerifyMode == VerifyModeEnum.VerifyValue)
            {
                // In VerifyValue mode the shown number is kept within MinValue..MaxValue.
                if (result < myTextBox.MinValue)
                {
                    result = myTextBox.MinValue;
                }
                else if (result > myTextBox.MaxValue)
                {
                    result = myTextBox.MaxValue;
                }

                myTextBox.useDpFlag = true;
            }
            // Writing Text runs OnTextChanged, which recomputes IsOutRange from the new text.
            myTextBox.Text = result.ToString();
            myTextBox.useDpFlag = true;
        }

        private void Init()
        {
            // Takes the button list from GetVisualChilds and wires the template parts named
            // addButton and reduceButton to step Value up and down.
            var btnsArr = this.GetVisualChilds<System.Windows.Controls.Button>() as IList<System.Windows.Controls.Button>;

            foreach (var btn in btnsArr)
            {
                if (btn.Name == "addButton")
                {
                    btn.Click += (new RoutedEventHandler(Child_Click));
                }
                else if (btn.Name == "reduceButton")
                {
                    btn.Click += (new RoutedEventHandler(Child_Click1));
                }
            }
        }

        private static char ConvertKeyToChar(Key key)
        {
            int iKey = (int)key;

            if (iKey >= 34 && iKey <= 43)
            {
                return allowedChars[iKey - 34];
            }
            else if (iKey >= 74 && iKey <= 83)
            {
                return allowedChars[iKey - 74];
            }
            else if (key == Key.OemPeriod || key == Key.Decimal)
            {
                return '.';
            }
            else if (key == Key.OemMinus || key == Key.Subtract)
            {
                return '-';
            }
            else
                return '*';
        }

        #endregion 重写事件

        #region IDisposable Support

        /// <summary>
        /// Once true, later Dispose calls do nothing.
        /// </summary>
        private bool disposedValue = false; // 重複を検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Detaches the handlers set up by the constructor and by Loaded, drops the window
                // hook, and clears bindings, captures, resources and DataContext.
                if (disposing)
                {
                    this.LostFocus -= (NovaNumberField_LostFocus);
                    this.PreviewKeyDown -= new KeyEventHandler(NovaNumberField_PreviewKeyDown);
                    this.MouseWheel -= NovaNumberField_MouseWheel;
                    this.MouseEnter -= MouseEnterEvent;

                    this.Loaded -= NovaNumberField_Loaded;
                    this.Unloaded -= NovaNumberField_Unloaded;
                    if (_hostWindow != null)
                    {
                        _hostWindow.PreviewMouseDown -= OnHostWindowPreviewMouseDown;
                        _hostWindow = null;
                    }

                    // Removes every binding on this control, including the one on Value, so later
                    // Value changes no longer reach a bound source.
                    BindingOperations.ClearAllBindings(this);
                    this.Clip = null;
                    this.ReleaseMouseCapture();
                    this.ReleaseStylusCapture();
                    this.ReleaseAllTouchCaptures();
                    this.Resources.Clear();
                    this.DataContext = null;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Runs the disposing branch once and suppresses finalization for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support

        #region
        private void SetNumAdd(Decimal value)
        {
            // Adds one step only when the result stays within MaxValue; otherwise the value is
            // left as it is rather than clamped, so with MaxValue 10 and step 1, 9.5 stays 9.5.
            if (value <= MaxValue - ValueModifyRange)
            {
                Value = value + ValueModifyRange;
            }
        }
        private void SetNumReduce(Decimal value)
        {
            // Subtracts one step only when the result stays at or above MinValue: with MinValue 0
            // and step 1, 0.5 stays 0.5.
            if (value >= MinValue + ValueModifyRange)
            {
                Value = value - ValueModifyRange;
            }
        }
        /// <summary>
        /// Second text filter, reached only when OnPreviewTextInput passed the input. With
        /// IsAllowToMinus set, input containing '-' is left as the first filter decided; any other
        /// input is rejected if it has a character outside ASCII digits and '.'.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (IsAllowToMinus)
            {
                if (e.Text.Length > 0 && e.Text.Contains("-"))
                {
                    return;
                }
            }
            // 使用正则表达式来验证输入是否为数字  
            e.Handled = new Regex("[^0-9\\.]+").IsMatch(e.Text);
        }

        //增加按钮的点击事件
        public static readonly RoutedEvent UpButtonClickEvent =
            EventManager.RegisterRoutedEvent("UpButtonClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(NovaNumberField));

        //减少按钮的点击事件
        public static readonly RoutedEvent DownButtonClickEvent =
            EventManager.RegisterRoutedEvent("DownButtonClick", RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(NovaNumberField));

        /// <summary>
        /// Bubbling event, so handlers on ancestors receive it too; raised after each add-button
        /// click.
        /// </summary>
        public event RoutedEventHandler UpButtonClick
        {
            add { AddHandler(UpButtonClickEvent, value); }
            remove { RemoveHandler(UpButtonClickEvent, value); }
        }

        /// <summary>
        /// Subclasses can override this to change or suppress raising UpButtonClick.
        /// </summary>
        protected virtual void OnUpButtonClick()
        {
            RoutedEventArgs args = new RoutedEventArgs(UpButtonClickEvent);
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Bubbling event raised after each reduce-button click.
        /// </summary>
        public event RoutedEventHandler DownButtonClick
        {
            add { AddHandler(DownButtonClickEvent, value); }
            remove { RemoveHandler(DownButtonClickEvent, value); }
        }

        protected virtual void OnDownButtonClick()
        {
            RoutedEventArgs args = new RoutedEventArgs(DownButtonClickEvent);
            this.RaiseEvent(args);
        }
        #endregion
    }
}
