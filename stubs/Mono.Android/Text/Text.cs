// Stand-in for Mono.Android written for this project: android.text, the soft keyboard
// (android.view.inputmethod) and animations (which end at once here).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence
    {
        IEditable Append(Java.Lang.ICharSequence text);

        IEditable Append(char text);

        IEditable Insert(int where, Java.Lang.ICharSequence text);

        IEditable Delete(int st, int en);

        IEditable Replace(int st, int en, Java.Lang.ICharSequence text);

        void Clear();

        void ClearSpans();

        IInputFilter[] GetFilters();

        void SetFilters(IInputFilter[] filters);

        void SetSpan(Java.Lang.Object what, int start, int end, [GeneratedEnum] SpanTypes flags);
    }

    public static class IEditableExtensions
    {
        public static IEditable Append(this IEditable editable, string text) => editable.Append(new Java.Lang.String(text));

        public static IEditable Replace(this IEditable editable, int st, int en, string text) => editable.Replace(st, en, new Java.Lang.String(text));

        public static IEditable Insert(this IEditable editable, int where, string text) => editable.Insert(where, new Java.Lang.String(text));
    }

    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);

        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);

        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public interface IInputFilter : IJavaObject
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // Unlike Android's LengthFilter, this never steps back from a cut that would split a
            // surrogate pair, so a two-char character at the limit can be halved. Example: Max 5,
            // dest "abcd" with nothing replaced, source "xyz" gives keep 1 and returns "x".
            var keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0)
            {
                return new Java.Lang.String(string.Empty);
            }
            if (keep >= end - start)
            {
                return null;
            }
            return source.SubSequenceFormatted(start, start + keep);
        }
    }

    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // Android's AllCaps returns null when the source has no lowercase letters and keeps
            // its spans; this always returns a new plain string.
            return new Java.Lang.String(source.ToString().Substring(start, end - start).ToUpperInvariant());
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextFlagCapCharacters = 4096,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextFlagAutoCorrect = 32768,
        TextFlagMultiLine = 131072,
        TextFlagNoSuggestions = 524288,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        TextVariationPersonName = 96,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        NumberVariationPassword = 16,
    }

    [Flags]
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);

        public static bool IsEmpty(Java.Lang.ICharSequence str) => str == null || str.Length() == 0;

        public static string Join(string delimiter, IEnumerable<object> tokens) => string.Join(delimiter, tokens);

        public sealed class TruncateAt : Java.Lang.Object
        {
            readonly string _name;

            TruncateAt(string name)
            {
                _name = name;
            }

            public static TruncateAt End { get; } = new TruncateAt("END");

            public static TruncateAt Start { get; } = new TruncateAt("START");

            public static TruncateAt Middle { get; } = new TruncateAt("MIDDLE");

            public static TruncateAt Marquee { get; } = new TruncateAt("MARQUEE");

            public override string ToString() => _name;
        }
    }

    public class TextPaint : Android.Graphics.Paint
    {
    }

    public class SpannableString : Java.Lang.Object, ISpanned
    {
        readonly string _text;

        public SpannableString(string text)
        {
            _text = text ?? string.Empty;
        }

        public SpannableString(Java.Lang.ICharSequence text) : this(text?.ToString())
        {
        }

        public char CharAt(int index) => _text[index];

        public int Length() => _text.Length;

        public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new Java.Lang.String(_text.Substring(start, end - start));

        public override string ToString() => _text;

        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _text.GetEnumerator();

        /// <summary>
        /// Spans are dropped here, unlike Android, which keeps them for styling and links.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, [GeneratedEnum] SpanTypes flags)
        {
        }
    }

    /// <summary>
    /// Unlike Android's SpannableStringBuilder, this is not an IEditable and its text cannot change
    /// after construction.
    /// </summary>
    public class SpannableStringBuilder : SpannableString
    {
        public SpannableStringBuilder(string text) : base(text)
        {
        }
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63,
    }

    /// <summary>HTML text: tags are dropped and entities decoded (no styling here).</summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// The flags are ignored here; on Android they choose how block tags such as paragraphs are
        /// separated.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = System.Text.RegularExpressions.Regex.Replace(source ?? string.Empty, "<br\\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", string.Empty);
            return new SpannableString(System.Net.WebUtility.HtmlDecode(text));
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject
    {
    }

    public interface ITransformationMethod : IJavaObject
    {
    }

    public interface IKeyListener : IJavaObject
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }

    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        /// <summary>
        /// Both GetInstance forms ignore their arguments and return a listener that restricts
        /// nothing; on Android the listener admits only the given characters or digits.
        /// </summary>
        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener();

        public static DigitsKeyListener GetInstance(bool sign, bool @decimal) => new DigitsKeyListener();
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        ImeNull = 0,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    [Flags]
    public enum ShowSoftInputFlags
    {
        None = 0,
        Implicit = 1,
        Forced = 2,
    }

    /// <summary>The soft keyboard: it only keeps whether it is shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsShowing { get; private set; }

        public bool IsAcceptingText => IsShowing;

        /// <summary>
        /// On Android IsActive reports whether any view is the input method's target, whatever the
        /// keyboard shows; here it follows the keyboard flag.
        /// </summary>
        public bool IsActive => IsShowing;

        /// <summary>
        /// The window token and flags are ignored, so ImplicitOnly or NotAlways never keep the
        /// keyboard open as they can on Android.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinderToken windowToken, [GeneratedEnum] HideSoftInputFlags flags)
        {
            var was = IsShowing;
            IsShowing = false;
            return was;
        }

        public bool ShowSoftInput(View view, [GeneratedEnum] ShowFlags flags)
        {
            IsShowing = true;
            return true;
        }

        public bool ShowSoftInput(View view, [GeneratedEnum] ShowSoftInputFlags flags)
        {
            IsShowing = true;
            return true;
        }

        public void ToggleSoftInput([GeneratedEnum] ShowFlags showFlags, [GeneratedEnum] HideSoftInputFlags hideFlags) => IsShowing = !IsShowing;

        public void ToggleSoftInputFromWindow(IBinderToken windowToken, [GeneratedEnum] ShowFlags showFlags, [GeneratedEnum] HideSoftInputFlags hideFlags) => IsShowing = !IsShowing;
    }

    /// <summary>The window token a view gives (WindowToken).</summary>
    public interface IBinderToken : IJavaObject
    {
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public long StartOffset { get; set; }

        public bool FillAfter { get; set; }

        public int RepeatCount { get; set; }

        public RepeatMode RepeatMode { get; set; }

        public IInterpolator Interpolator { get; set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

        IAnimationListener _listener;

        public void SetAnimationListener(IAnimationListener listener) => _listener = listener;

        /// <summary>Animations end at once here: start and end are told in turn.</summary>
        internal void RunOn(View view)
        {
            _listener?.OnAnimationStart(this);
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            _listener?.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
        }

        public void Cancel()
        {
        }

        public void Reset()
        {
        }

        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);

            void OnAnimationRepeat(Animation animation);

            void OnAnimationStart(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }

        public class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }
    }

    public enum RepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }

    public interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => input;
    }

    public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f;
    }

    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        readonly float _factor;

        public AccelerateInterpolator() : this(1f)
        {
        }

        public AccelerateInterpolator(float factor)
        {
            _factor = factor;
        }

        public float GetInterpolation(float input) => _factor == 1f ? input * input : (float)System.Math.Pow(input, 2 * _factor);
    }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => 1f - (1f - input) * (1f - input);
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
        }
    }

    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
        {
        }
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees)
        {
        }

        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
        {
        }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY)
        {
        }
    }

    public enum Dimension
    {
        Absolute = 0,
        RelativeToSelf = 1,
        RelativeToParent = 2,
    }

    public static class AnimationUtils
    {
        /// <summary>
        /// The id is ignored and a blank animation is returned; Android inflates the animation
        /// resource and throws when the id is not found.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id) => new Animation();

        public static long CurrentAnimationTimeMillis() => Android.OS.SystemClock.UptimeMillis();
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    public abstract class Animator : Java.Lang.Object
    {
        readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();

        public virtual long Duration { get; set; }

        public long StartDelay { get; set; }

        public bool IsRunning { get; protected set; }

        public event EventHandler AnimationStart;

        public event EventHandler AnimationEnd;

        public event EventHandler AnimationCancel;

        public void AddListener(IAnimatorListener listener) => _listeners.Add(listener);

        public void RemoveAllListeners() => _listeners.Clear();

        public virtual Animator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void SetInterpolator(ITimeInterpolator value)
        {
        }

        protected abstract void ApplyEnd();

        /// <summary>Animations end at once here: the end values are set and the listeners told.</summary>
        public virtual void Start()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnAnimationStart(this);
            }
            AnimationStart?.Invoke(this, EventArgs.Empty);
            ApplyEnd();
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnAnimationEnd(this);
            }
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Listeners hear of a cancel here even when nothing is running; Android's ValueAnimator
        /// tells them only for a started animation.
        /// </summary>
        public virtual void Cancel()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnAnimationCancel(this);
            }
            AnimationCancel?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing here, since Start has already set the end values.
        /// </summary>
        public virtual void End()
        {
        }

        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel(Animator animation);

            void OnAnimationEnd(Animator animation);

            void OnAnimationRepeat(Animator animation);

            void OnAnimationStart(Animator animation);
        }
    }

    public class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationCancel(Animator animation)
        {
        }

        public virtual void OnAnimationEnd(Animator animation)
        {
        }

        public virtual void OnAnimationRepeat(Animator animation)
        {
        }

        public virtual void OnAnimationStart(Animator animation)
        {
        }
    }

    public class ValueAnimator : Animator
    {
        float[] _floats = new float[0];
        int[] _ints = new int[0];

        public object AnimatedValue { get; private set; }

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { _floats = values };

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { _ints = values };

        public override Animator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        protected override void ApplyEnd()
        {
            // Update is raised once, with the last value (null when no values were given), unlike
            // Android, which raises it on every frame.
            AnimatedValue = _floats.Length > 0 ? (object)_floats[_floats.Length - 1] : _ints.Length > 0 ? (object)_ints[_ints.Length - 1] : null;
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }
    }

    public class ObjectAnimator : ValueAnimator
    {
        Java.Lang.Object _target;
        string _property;
        float _end;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator { _target = target, _property = propertyName, _end = values[values.Length - 1] };

        /// <summary>
        /// Only these six view properties are set; any other name or a non-view target is silently
        /// skipped, while Android calls the matching setter by name.
        /// </summary>
        protected override void ApplyEnd()
        {
            if (_target is View view)
            {
                switch (_property)
                {
                    case "alpha": view.Alpha = _end; break;
                    case "translationX": view.TranslationX = _end; break;
                    case "translationY": view.TranslationY = _end; break;
                    case "rotation": view.Rotation = _end; break;
                    case "scaleX": view.ScaleX = _end; break;
                    case "scaleY": view.ScaleY = _end; break;
                }
            }
            base.ApplyEnd();
        }
    }

    public class AnimatorSet : Animator
    {
        readonly List<Animator> _items = new List<Animator>();

        public void PlayTogether(params Animator[] items) => _items.AddRange(items);

        /// <summary>
        /// Sequential play is the same as together here: each child starts in list order when the
        /// set ends, and the set's duration is not passed on.
        /// </summary>
        public void PlaySequentially(params Animator[] items) => _items.AddRange(items);

        protected override void ApplyEnd()
        {
            foreach (var item in _items)
            {
                item.Start();
            }
        }
    }
}
