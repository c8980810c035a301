// Stand-in for MvvmCross's Android platform written for this project: the presentation attributes
// that say how a view model's view is shown (an activity, or a fragment in a host's container).
using System;
using MvvmCross.Presenters.Attributes;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>The view is an activity of its own.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
    {
        public Type ExtrasPresentationType { get; set; }

        public string SharedElements { get; set; }
    }

    /// <summary>The view is a fragment shown in the container of the host view model's activity (or fragment).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        public MvxFragmentPresentationAttribute()
        {
        }

        public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = global::Android.Resource.Id.Content, bool addToBackStack = false, string popBackStackImmediateName = null, MvxPopBackStack popBackStackImmediateFlag = MvxPopBackStack.None, bool popBackStackOnInitialShow = false)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
            PopBackStackImmediateName = popBackStackImmediateName;
            PopBackStackImmediateFlag = popBackStackImmediateFlag;
            PopBackStackOnInitialShow = popBackStackOnInitialShow;
        }

        public MvxFragmentPresentationAttribute(Type activityHostViewModelType, Type fragmentHostViewType, int fragmentContentId, bool addToBackStack = false) : this(activityHostViewModelType, fragmentContentId, addToBackStack)
        {
            FragmentHostViewType = fragmentHostViewType;
        }

        /// <summary>The view model whose activity hosts the fragment.</summary>
        public Type ActivityHostViewModelType { get; set; }

        /// <summary>The fragment the fragment goes into (null: the activity).</summary>
        public Type FragmentHostViewType { get; set; }

        /// <summary>The container view id.</summary>
        public int FragmentContentId { get; set; }

        public bool AddToBackStack { get; set; }

        public string Tag { get; set; }

        public bool IsCacheableFragment { get; set; }

        public int EnterAnimation { get; set; } = int.MinValue;

        public int ExitAnimation { get; set; } = int.MinValue;

        public int PopEnterAnimation { get; set; } = int.MinValue;

        public int PopExitAnimation { get; set; } = int.MinValue;

        public int TransitionStyle { get; set; } = int.MinValue;

        public string PopBackStackImmediateName { get; set; }

        /// <summary>How the back stack is popped (to PopBackStackImmediateName) before the fragment is shown.</summary>
        public MvxPopBackStack PopBackStackImmediateFlag { get; set; }

        /// <summary>When set, the back stack is emptied before the fragment is shown.</summary>
        public bool PopBackStackOnInitialShow { get; set; }
    }

    public enum MvxPopBackStack
    {
        None = 0,
        Inclusive = 1
    }

    /// <summary>The view is a dialog fragment.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxDialogFragmentPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public MvxDialogFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = global::Android.Resource.Id.Content, bool cancelable = true) : base(activityHostViewModelType, fragmentContentId, false)
        {
            Cancelable = cancelable;
        }

        public bool Cancelable { get; set; }
    }
}
