#pragma warning disable 1591

// The arrays that Resource.Styleable's static constructor (Resource.StyleableXml.Designer.cs) fills in,
// declared here so the three parts of the Resource class build as one.
namespace PelviDor.Mobile.Application.Droid
{
	public partial class Resource
	{
		public partial class Attribute
		{
			// The attribute of BindableMapView's styleable group: the layout of its markers.
			public const int markItemTemplate = 2130903430;
		}

		public partial class Styleable
		{
			public static int[] ActionBar;
			public static int[] ActionBarLayout;
			public static int[] ActionMenuItemView;
			public static int[] ActionMenuView;
			public static int[] ActionMode;
			public static int[] ActivityChooserView;
			public static int[] AlertDialog;
			public static int[] AnimatedStateListDrawableCompat;
			public static int[] AnimatedStateListDrawableItem;
			public static int[] AnimatedStateListDrawableTransition;
			public static int[] AppBarLayout;
			public static int[] AppBarLayoutStates;
			public static int[] AppBarLayout_Layout;
			public static int[] AppCompatImageView;
			public static int[] AppCompatSeekBar;
			public static int[] AppCompatTextHelper;
			public static int[] AppCompatTextView;
			public static int[] AppCompatTheme;
			public static int[] AppCompatTreeView;
			public static int[] BindableFloatingActionButton;
			public static int[] BindableMapView;
			public const int BindableMapView_markItemTemplate = 0;
			public static int[] BottomAppBar;
			public static int[] BottomNavigationView;
			public static int[] BottomSheetBehavior_Layout;
			public static int[] ButtonBarLayout;
			public static int[] CardView;
			public static int[] Chip;
			public static int[] ChipGroup;
			public static int[] CollapsingToolbarLayout;
			public static int[] CollapsingToolbarLayout_Layout;
			public static int[] ColorStateListItem;
			public static int[] CompoundButton;
			public static int[] ConstraintLayout_Layout;
			public static int[] ConstraintLayout_placeholder;
			public static int[] ConstraintSet;
			public static int[] CoordinatorLayout;
			public static int[] CoordinatorLayout_Layout;
			public static int[] DesignTheme;
			public static int[] DragSortSelectableRecyclerView;
			public static int[] DrawerArrowToggle;
			public static int[] ExpandableRecyclerView;
			public static int[] FloatingActionButton;
			public static int[] FloatingActionButton_Behavior_Layout;
			public static int[] FlowLayout;
			public static int[] FontFamily;
			public static int[] FontFamilyFont;
			public static int[] ForegroundLinearLayout;
			public static int[] FragmentViewPager;
			public static int[] GradientColor;
			public static int[] GradientColorItem;
			public static int[] LinearConstraintLayout;
			public static int[] LinearLayoutCompat;
			public static int[] LinearLayoutCompat_Layout;
			public static int[] ListPopupWindow;
			public static int[] LoadingImageView;
			public static int[] MapAttrs;
			public static int[] MaterialButton;
			public static int[] MaterialCardView;
			public static int[] MaterialComponentsTheme;
			public static int[] MediaRouteButton;
			public static int[] MenuGroup;
			public static int[] MenuItem;
			public static int[] MenuView;
			public static int[] MvxBinding;
			public static int[] MvxControl;
			public static int[] MvxExpandableListView;
			public static int[] MvxListView;
			public static int[] MvxRecyclerView;
			public static int[] NavigationView;
			public static int[] OptionFloatingActionButton;
			public static int[] OptionsFloatingActionMenu;
			public static int[] PopupWindow;
			public static int[] PopupWindowBackgroundState;
			public static int[] RecycleListView;
			public static int[] RecyclerView;
			public static int[] ScrimInsetsFrameLayout;
			public static int[] ScrollingViewBehavior_Layout;
			public static int[] SearchView;
			public static int[] SelectableListView;
			public static int[] SignInButton;
			public static int[] Snackbar;
			public static int[] SnackbarLayout;
			public static int[] Spinner;
			public static int[] SpinnerWiError;
			public static int[] StateListDrawable;
			public static int[] StateListDrawableItem;
			public static int[] SwitchCompat;
			public static int[] TabItem;
			public static int[] TabLayout;
			public static int[] TextAppearance;
			public static int[] TextInputLayout;
			public static int[] ThemeEnforcement;
			public static int[] Toolbar;
			public static int[] View;
			public static int[] ViewBackgroundHelper;
			public static int[] ViewStubCompat;
		}
	}
}
#pragma warning restore 1591
