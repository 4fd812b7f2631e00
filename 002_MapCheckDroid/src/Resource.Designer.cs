#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("MapCheck.Droid.Resource", IsApplication=true)]

namespace MapCheck.Droid
{
	/// <summary>
	///  Defines resource identifiers available for this application.
	/// </summary>
	public partial class Resource
	{
		
		public partial class Animation
		{
			
			// aapt resource value: 0x7F010000
			public const int fade_in = 2130771968;
			
			// aapt resource value: 0x7F010001
			public const int fade_out = 2130771969;
			
			static Animation()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation()
			{
			}
		}
		
		public partial class Color
		{
			
			// aapt resource value: 0x7F050000
			public const int colorPrimary = 2131034112;
			
			// aapt resource value: 0x7F050001
			public const int colorWhite = 2131034113;
			
			// aapt resource value: 0x7F050002
			public const int primary_dark = 2131034114;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7F070000
			public const int action_back_pink = 2131165184;
			
			// aapt resource value: 0x7F070001
			public const int action_menu = 2131165185;
			
			// aapt resource value: 0x7F070002
			public const int ic_add_location_black_24dp = 2131165186;
			
			// aapt resource value: 0x7F070003
			public const int ic_arrow_back_24dp = 2131165187;
			
			// aapt resource value: 0x7F070004
			public const int ic_arrow_back_black_24dp = 2131165188;
			
			// aapt resource value: 0x7F070005
			public const int ic_close_red_24dp = 2131165189;
			
			// aapt resource value: 0x7F070006
			public const int ic_image_broken = 2131165190;
			
			// aapt resource value: 0x7F070007
			public const int ic_menu_white = 2131165191;
			
			// aapt resource value: 0x7F070008
			public const int ic_notification = 2131165192;
			
			// aapt resource value: 0x7F070009
			public const int ic_round_add_location_24px = 2131165193;
			
			// aapt resource value: 0x7F07000A
			public const int pin = 2131165194;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7F080000
			public const int ActDetailGroup = 2131230720;
			
			// aapt resource value: 0x7F080001
			public const int AddIssue_Layout_Photo = 2131230721;
			
			// aapt resource value: 0x7F080002
			public const int Adress_Text_Edit = 2131230722;
			
			// aapt resource value: 0x7F080003
			public const int BlueConteiner_Text_Edit = 2131230723;
			
			// aapt resource value: 0x7F080004
			public const int BunkerCount_Text_Edit = 2131230724;
			
			// aapt resource value: 0x7F080005
			public const int CheckBoxMyAssignTo = 2131230725;
			
			// aapt resource value: 0x7F080006
			public const int Date_Issue = 2131230726;
			
			// aapt resource value: 0x7F080007
			public const int Date_Issue_Text = 2131230727;
			
			// aapt resource value: 0x7F080008
			public const int EditInspectorIssue_Layout = 2131230728;
			
			// aapt resource value: 0x7F080009
			public const int EditIssueButton = 2131230729;
			
			// aapt resource value: 0x7F08000A
			public const int Fencing_Spiner = 2131230730;
			
			// aapt resource value: 0x7F08000B
			public const int GreyConteiner_Text_Edit = 2131230731;
			
			// aapt resource value: 0x7F08000C
			public const int HardCoating_Spiner = 2131230732;
			
			// aapt resource value: 0x7F08000D
			public const int Issue_Status_Spiner = 2131230733;
			
			// aapt resource value: 0x7F08000E
			public const int Latitude_Text_Edit = 2131230734;
			
			// aapt resource value: 0x7F08000F
			public const int LoadingIndicator = 2131230735;
			
			// aapt resource value: 0x7F080010
			public const int Longitude_Text_Edit = 2131230736;
			
			// aapt resource value: 0x7F080011
			public const int PhotoRecyclerView = 2131230737;
			
			// aapt resource value: 0x7F080012
			public const int Schedule_Spiner = 2131230738;
			
			// aapt resource value: 0x7F080013
			public const int UpdateIssue_Button = 2131230739;
			
			// aapt resource value: 0x7F080014
			public const int Upload_Photo = 2131230740;
			
			// aapt resource value: 0x7F080015
			public const int Uploaded_Photo_Recycler = 2131230741;
			
			// aapt resource value: 0x7F080016
			public const int about = 2131230742;
			
			// aapt resource value: 0x7F080017
			public const int add = 2131230743;
			
			// aapt resource value: 0x7F080018
			public const int appbar = 2131230744;
			
			// aapt resource value: 0x7F080019
			public const int btnCancel = 2131230745;
			
			// aapt resource value: 0x7F08001A
			public const int btnConfrim = 2131230746;
			
			// aapt resource value: 0x7F08001B
			public const int btnNo = 2131230747;
			
			// aapt resource value: 0x7F08001D
			public const int btnSave = 2131230749;
			
			// aapt resource value: 0x7F08001E
			public const int btnSelectPhoto = 2131230750;
			
			// aapt resource value: 0x7F08001F
			public const int btnYes = 2131230751;
			
			// aapt resource value: 0x7F080020
			public const int btn_Add = 2131230752;
			
			// aapt resource value: 0x7F080021
			public const int btn_authorization = 2131230753;
			
			// aapt resource value: 0x7F080022
			public const int content_frame = 2131230754;
			
			// aapt resource value: 0x7F080023
			public const int drawerLayout = 2131230755;
			
			// aapt resource value: 0x7F080024
			public const int editIssue_Linear_Conteiner = 2131230756;
			
			// aapt resource value: 0x7F080025
			public const int editIssue_RecicleView_PhotoAfter = 2131230757;
			
			// aapt resource value: 0x7F080026
			public const int editIssue_RecicleView_PhotoBefore = 2131230758;
			
			// aapt resource value: 0x7F080027
			public const int editIssue_Spinner_eventType = 2131230759;
			
			// aapt resource value: 0x7F080028
			public const int editIssue_TxtView_Address = 2131230760;
			
			// aapt resource value: 0x7F080029
			public const int editIssue_TxtView_Comment = 2131230761;
			
			// aapt resource value: 0x7F08002A
			public const int editIssue_TxtView_Id = 2131230762;
			
			// aapt resource value: 0x7F08002B
			public const int editIssue_TxtView_Latitude = 2131230763;
			
			// aapt resource value: 0x7F08002C
			public const int editIssue_TxtView_Longtitude = 2131230764;
			
			// aapt resource value: 0x7F08002D
			public const int exit = 2131230765;
			
			// aapt resource value: 0x7F08002E
			public const int fabSearch = 2131230766;
			
			// aapt resource value: 0x7F08002F
			public const int filter = 2131230767;
			
			// aapt resource value: 0x7F080030
			public const int idIssue_Txt = 2131230768;
			
			// aapt resource value: 0x7F080031
			public const int image = 2131230769;
			
			// aapt resource value: 0x7F080032
			public const int imgDelete = 2131230770;
			
			// aapt resource value: 0x7F080033
			public const int imgLocation = 2131230771;
			
			// aapt resource value: 0x7F080034
			public const int imgPhoto = 2131230772;
			
			// aapt resource value: 0x7F080035
			public const int img_visible_password = 2131230773;
			
			// aapt resource value: 0x7F080036
			public const int issue = 2131230774;
			
			// aapt resource value: 0x7F080037
			public const int labelAccuracy = 2131230775;
			
			// aapt resource value: 0x7F080038
			public const int labelCoord = 2131230776;
			
			// aapt resource value: 0x7F080039
			public const int layout = 2131230777;
			
			// aapt resource value: 0x7F08003A
			public const int layoutApp = 2131230778;
			
			// aapt resource value: 0x7F08003B
			public const int layoutComment = 2131230779;
			
			// aapt resource value: 0x7F08003C
			public const int layoutConteiner = 2131230780;
			
			// aapt resource value: 0x7F08003D
			public const int layoutLoading = 2131230781;
			
			// aapt resource value: 0x7F08003E
			public const int layoutMapContent = 2131230782;
			
			// aapt resource value: 0x7F08003F
			public const int layoutPhotoAfter = 2131230783;
			
			// aapt resource value: 0x7F080040
			public const int layoutPhotoBefore = 2131230784;
			
			// aapt resource value: 0x7F080041
			public const int layoutPhotos = 2131230785;
			
			// aapt resource value: 0x7F080042
			public const int layout_authorization_activity = 2131230786;
			
			// aapt resource value: 0x7F080043
			public const int layout_loading = 2131230787;
			
			// aapt resource value: 0x7F080044
			public const int listViewIssues = 2131230788;
			
			// aapt resource value: 0x7F080045
			public const int loadingLayout = 2131230789;
			
			// aapt resource value: 0x7F080046
			public const int mailAccount = 2131230790;
			
			// aapt resource value: 0x7F080047
			public const int map = 2131230791;
			
			// aapt resource value: 0x7F080048
			public const int menu_search = 2131230792;
			
			// aapt resource value: 0x7F080049
			public const int msgLabel = 2131230793;
			
			// aapt resource value: 0x7F08004A
			public const int nameAccount = 2131230794;
			
			// aapt resource value: 0x7F08004B
			public const int navigation_view = 2131230795;
			
			// aapt resource value: 0x7F08004C
			public const int offline = 2131230796;
			
			// aapt resource value: 0x7F08004D
			public const int photoAfterRecyclerView = 2131230797;
			
			// aapt resource value: 0x7F08004E
			public const int photoBeforeRecyclerView = 2131230798;
			
			// aapt resource value: 0x7F08004F
			public const int progressBarContainer = 2131230799;
			
			// aapt resource value: 0x7F080050
			public const int progress_bar = 2131230800;
			
			// aapt resource value: 0x7F080051
			public const int rAssociatedProject = 2131230801;
			
			// aapt resource value: 0x7F080052
			public const int rByAlphabet = 2131230802;
			
			// aapt resource value: 0x7F080053
			public const int rByDistance = 2131230803;
			
			// aapt resource value: 0x7F080054
			public const int rByLastCheckupDate = 2131230804;
			
			// aapt resource value: 0x7F080055
			public const int radio_group1 = 2131230805;
			
			// aapt resource value: 0x7F080056
			public const int radio_group2 = 2131230806;
			
			// aapt resource value: 0x7F080057
			public const int radio_group3 = 2131230807;
			
			// aapt resource value: 0x7F080058
			public const int rbExport1 = 2131230808;
			
			// aapt resource value: 0x7F080059
			public const int rbExportNull = 2131230809;
			
			// aapt resource value: 0x7F08005A
			public const int recyclerAttachment = 2131230810;
			
			// aapt resource value: 0x7F08005B
			public const int refreshView = 2131230811;
			
			// aapt resource value: 0x7F08005C
			public const int relativeLayoutPhoto = 2131230812;
			
			// aapt resource value: 0x7F08005D
			public const int rm = 2131230813;
			
			// aapt resource value: 0x7F08005E
			public const int rootLayoutActivity = 2131230814;
			
			// aapt resource value: 0x7F08005F
			public const int rНewerFirst = 2131230815;
			
			// aapt resource value: 0x7F080060
			public const int searchEditText = 2131230816;
			
			// aapt resource value: 0x7F080061
			public const int search_view = 2131230817;
			
			// aapt resource value: 0x7F080062
			public const int spEventType = 2131230818;
			
			// aapt resource value: 0x7F080063
			public const int spFencing = 2131230819;
			
			// aapt resource value: 0x7F080064
			public const int spGoMr = 2131230820;
			
			// aapt resource value: 0x7F080065
			public const int spHardCoating = 2131230821;
			
			// aapt resource value: 0x7F080066
			public const int spSchedule = 2131230822;
			
			// aapt resource value: 0x7F080067
			public const int tabLayout = 2131230823;
			
			// aapt resource value: 0x7F080068
			public const int textListMessage = 2131230824;
			
			// aapt resource value: 0x7F080069
			public const int toolBar = 2131230825;
			
			// aapt resource value: 0x7F08006A
			public const int toolbar = 2131230826;
			
			// aapt resource value: 0x7F08006B
			public const int txtAdress = 2131230827;
			
			// aapt resource value: 0x7F08006C
			public const int txtComment = 2131230828;
			
			// aapt resource value: 0x7F08006D
			public const int txtCountBlueConteiner = 2131230829;
			
			// aapt resource value: 0x7F08006E
			public const int txtCountBunker = 2131230830;
			
			// aapt resource value: 0x7F08006F
			public const int txtCountGreyConteiner = 2131230831;
			
			// aapt resource value: 0x7F080070
			public const int txtId = 2131230832;
			
			// aapt resource value: 0x7F080071
			public const int txtSubject = 2131230833;
			
			// aapt resource value: 0x7F080072
			public const int txtViewIssueId = 2131230834;
			
			// aapt resource value: 0x7F080073
			public const int txtViewProjectName = 2131230835;
			
			// aapt resource value: 0x7F080074
			public const int txtViewSubject = 2131230836;
			
			// aapt resource value: 0x7F080075
			public const int txt_login = 2131230837;
			
			// aapt resource value: 0x7F080076
			public const int txt_lt_login = 2131230838;
			
			// aapt resource value: 0x7F080077
			public const int txt_lt_password = 2131230839;
			
			// aapt resource value: 0x7F080078
			public const int txt_password = 2131230840;
			
			// aapt resource value: 0x7F08001C
			public const int upload = 2131230748;
			
			// aapt resource value: 0x7F080079
			public const int uploadPhoto = 2131230841;
			
			// aapt resource value: 0x7F08007A
			public const int uploadPhotoBefore = 2131230842;
			
			// aapt resource value: 0x7F08007B
			public const int uploadPhotoUfter = 2131230843;
			
			// aapt resource value: 0x7F08007C
			public const int verision = 2131230844;
			
			// aapt resource value: 0x7F08007D
			public const int viewPage = 2131230845;
			
			// aapt resource value: 0x7F08007E
			public const int viewPager = 2131230846;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7F0B0000
			public const int ActivityEditDrawerIssue = 2131427328;
			
			// aapt resource value: 0x7F0B0001
			public const int Checkup_Fragment = 2131427329;
			
			// aapt resource value: 0x7F0B0002
			public const int FiltSortLayout = 2131427330;
			
			// aapt resource value: 0x7F0B0003
			public const int ItemSlidePhotoConfirm = 2131427331;
			
			// aapt resource value: 0x7F0B0004
			public const int Map = 2131427332;
			
			// aapt resource value: 0x7F0B0005
			public const int activity_editinspectorissue = 2131427333;
			
			// aapt resource value: 0x7F0B0006
			public const int activity_main = 2131427334;
			
			// aapt resource value: 0x7F0B0007
			public const int activity_slide_photos = 2131427335;
			
			// aapt resource value: 0x7F0B0008
			public const int add_app = 2131427336;
			
			// aapt resource value: 0x7F0B0009
			public const int card_photo_item = 2131427337;
			
			// aapt resource value: 0x7F0B000A
			public const int cell_menu_issue = 2131427338;
			
			// aapt resource value: 0x7F0B000B
			public const int custom_message_info = 2131427339;
			
			// aapt resource value: 0x7F0B000C
			public const int footer_view = 2131427340;
			
			// aapt resource value: 0x7F0B000D
			public const int fragment_checkup_barrier = 2131427341;
			
			// aapt resource value: 0x7F0B000E
			public const int fragment_list_events = 2131427342;
			
			// aapt resource value: 0x7F0B000F
			public const int layout_authorization = 2131427343;
			
			// aapt resource value: 0x7F0B0010
			public const int layout_checkup = 2131427344;
			
			// aapt resource value: 0x7F0B0011
			public const int nav_header = 2131427345;
			
			// aapt resource value: 0x7F0B0012
			public const int search_view = 2131427346;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class Menu
		{
			
			// aapt resource value: 0x7F0C0000
			public const int bottom_navigation = 2131492864;
			
			// aapt resource value: 0x7F0C0001
			public const int bottom_navigationCotrol = 2131492865;
			
			// aapt resource value: 0x7F0C0002
			public const int issue = 2131492866;
			
			// aapt resource value: 0x7F0C0003
			public const int issue_controller = 2131492867;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
		}
		
		public partial class Mipmap
		{
			
			// aapt resource value: 0x7F0D0000
			public const int Item_BackRed = 2131558400;
			
			// aapt resource value: 0x7F0D0001
			public const int Item_Hide = 2131558401;
			
			// aapt resource value: 0x7F0D0002
			public const int Item_Show = 2131558402;
			
			static Mipmap()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7F0F0000
			public const int app_name = 2131689472;
			
			// aapt resource value: 0x7F0F0001
			public const int rm_title = 2131689473;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			
			// aapt resource value: 0x7F100000
			public const int StandartBottomSheetDialog = 2131755008;
			
			// aapt resource value: 0x7F100001
			public const int Theme_DesignDemo = 2131755009;
			
			// aapt resource value: 0x7F100002
			public const int Theme_Splash = 2131755010;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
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
			public static int[] DrawerArrowToggle;
			public static int[] FloatingActionButton;
			public static int[] FloatingActionButton_Behavior_Layout;
			public static int[] FlowLayout;
			public static int[] FontFamily;
			public static int[] FontFamilyFont;
			public static int[] ForegroundLinearLayout;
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
			public static int[] MaterialSpinner;
			public static int[] MenuGroup;
			public static int[] MenuItem;
			public static int[] MenuView;
			public static int[] NavigationView;
			public static int[] PopupWindow;
			public static int[] PopupWindowBackgroundState;
			public static int[] RecycleListView;
			public static int[] RecyclerView;
			public static int[] ScrimInsetsFrameLayout;
			public static int[] ScrollingViewBehavior_Layout;
			public static int[] SearchView;
			public static int[] SignInButton;
			public static int[] SimpleSearchView;
			public static int[] Snackbar;
			public static int[] SnackbarLayout;
			public static int[] Spinner;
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
			
			static Styleable()
			{
				ActionBar = new int[] {
						2130903092,
						2130903093,
						2130903094,
						2130903204,
						2130903205,
						2130903206,
						2130903207,
						2130903208,
						2130903209,
						2130903224,
						2130903229,
						2130903230,
						2130903241,
						2130903284,
						2130903289,
						2130903296,
						2130903297,
						2130903299,
						2130903313,
						2130903324,
						2130903414,
						2130903446,
						2130903463,
						2130903467,
						2130903468,
						2130903519,
						2130903522,
						2130903592,
						2130903602};

				ActionBarLayout = new int[] {
						16842931};

				ActionMenuItemView = new int[] {
						16843071};
				
				ActionMenuView = new int[] {
						-1};
				
				ActionMode = new int[] {
						2130903092,
						2130903093,
						2130903181,
						2130903284,
						2130903522,
						2130903602};

				ActivityChooserView = new int[] {
						2130903247,
						2130903314};

				AlertDialog = new int[] {
						16842994,
						2130903127,
						2130903128,
						2130903404,
						2130903405,
						2130903443,
						2130903495,
						2130903496};

				AnimatedStateListDrawableCompat = new int[] {
						16843036,
						16843156,
						16843157,
						16843158,
						16843532,
						16843533};

				AnimatedStateListDrawableItem = new int[] {
						16842960,
						16843161};

				AnimatedStateListDrawableTransition = new int[] {
						16843161,
						16843849,
						16843850,
						16843851};

				AppBarLayout = new int[] {
						16842964,
						16843919,
						16844096,
						2130903241,
						2130903248,
						2130903399};

				AppBarLayoutStates = new int[] {
						2130903509,
						2130903510,
						2130903511,
						2130903512};

				AppBarLayout_Layout = new int[] {
						2130903397,
						2130903398};

				AppCompatImageView = new int[] {
						16843033,
						2130903506,
						2130903590,
						2130903591};

				AppCompatSeekBar = new int[] {
						16843074,
						2130903587,
						2130903588,
						2130903589};

				AppCompatTextHelper = new int[] {
						16842804,
						16843117,
						16843118,
						16843119,
						16843120,
						16843666,
						16843667};

				AppCompatTextView = new int[] {
						16842804,
						2130903085,
						2130903086,
						2130903087,
						2130903088,
						2130903089,
						2130903267,
						2130903270,
						2130903332,
						2130903400,
						2130903554};

				AppCompatTheme = new int[] {
						16842839,
						16842926,
						2130903040,
						2130903041,
						2130903042,
						2130903043,
						2130903044,
						2130903045,
						2130903046,
						2130903047,
						2130903048,
						2130903049,
						2130903050,
						2130903051,
						2130903052,
						2130903054,
						2130903055,
						2130903056,
						2130903057,
						2130903058,
						2130903059,
						2130903060,
						2130903061,
						2130903062,
						2130903063,
						2130903064,
						2130903065,
						2130903066,
						2130903067,
						2130903068,
						2130903069,
						2130903070,
						2130903073,
						2130903074,
						2130903075,
						2130903076,
						2130903077,
						2130903084,
						2130903107,
						2130903121,
						2130903122,
						2130903123,
						2130903124,
						2130903125,
						2130903130,
						2130903131,
						2130903149,
						2130903154,
						2130903187,
						2130903188,
						2130903189,
						2130903190,
						2130903191,
						2130903192,
						2130903193,
						2130903194,
						2130903195,
						2130903198,
						2130903216,
						2130903226,
						2130903227,
						2130903228,
						2130903231,
						2130903233,
						2130903236,
						2130903237,
						2130903238,
						2130903239,
						2130903240,
						2130903296,
						2130903312,
						2130903402,
						2130903403,
						2130903406,
						2130903407,
						2130903408,
						2130903409,
						2130903410,
						2130903411,
						2130903412,
						2130903454,
						2130903455,
						2130903456,
						2130903462,
						2130903464,
						2130903471,
						2130903472,
						2130903473,
						2130903474,
						2130903486,
						2130903488,
						2130903489,
						2130903490,
						2130903503,
						2130903504,
						2130903526,
						2130903565,
						2130903566,
						2130903567,
						2130903568,
						2130903570,
						2130903571,
						2130903572,
						2130903573,
						2130903577,
						2130903578,
						2130903604,
						2130903605,
						2130903606,
						2130903607,
						2130903624,
						2130903628,
						2130903629,
						2130903630,
						2130903631,
						2130903632,
						2130903633,
						2130903634,
						2130903635,
						2130903636,
						2130903637};

				BottomAppBar = new int[] {
						2130903095,
						2130903256,
						2130903257,
						2130903258,
						2130903259,
						2130903290};

				BottomNavigationView = new int[] {
						2130903241,
						2130903318,
						2130903320,
						2130903322,
						2130903323,
						2130903327,
						2130903328,
						2130903329,
						2130903331,
						2130903424};

				BottomSheetBehavior_Layout = new int[] {
						2130903101,
						2130903102,
						2130903104,
						2130903105};

				ButtonBarLayout = new int[] {
						2130903078};

				CardView = new int[] {
						16843071,
						16843072,
						2130903141,
						2130903142,
						2130903143,
						2130903144,
						2130903145,
						2130903146,
						2130903210,
						2130903211,
						2130903212,
						2130903213,
						2130903214};

				Chip = new int[] {
						16842804,
						16842923,
						16843039,
						16843087,
						16843237,
						2130903151,
						2130903152,
						2130903153,
						2130903155,
						2130903156,
						2130903157,
						2130903159,
						2130903160,
						2130903161,
						2130903162,
						2130903163,
						2130903164,
						2130903169,
						2130903170,
						2130903171,
						2130903174,
						2130903175,
						2130903176,
						2130903177,
						2130903178,
						2130903179,
						2130903180,
						2130903288,
						2130903300,
						2130903304,
						2130903476,
						2130903493,
						2130903579,
						2130903581};

				ChipGroup = new int[] {
						2130903150,
						2130903165,
						2130903166,
						2130903167,
						2130903497,
						2130903498};

				CollapsingToolbarLayout = new int[] {
						2130903184,
						2130903185,
						2130903215,
						2130903249,
						2130903250,
						2130903251,
						2130903252,
						2130903253,
						2130903254,
						2130903255,
						2130903478,
						2130903480,
						2130903514,
						2130903592,
						2130903593,
						2130903603};

				CollapsingToolbarLayout_Layout = new int[] {
						2130903342,
						2130903343};

				ColorStateListItem = new int[] {
						16843173,
						16843551,
						2130903079};

				CompoundButton = new int[] {
						16843015,
						2130903132,
						2130903133};

				ConstraintLayout_Layout = new int[] {
						16842948,
						16843039,
						16843040,
						16843071,
						16843072,
						2130903098,
						2130903099,
						2130903148,
						2130903200,
						2130903201,
						2130903344,
						2130903345,
						2130903346,
						2130903347,
						2130903348,
						2130903349,
						2130903350,
						2130903351,
						2130903352,
						2130903353,
						2130903354,
						2130903355,
						2130903356,
						2130903357,
						2130903358,
						2130903359,
						2130903360,
						2130903361,
						2130903362,
						2130903363,
						2130903364,
						2130903365,
						2130903366,
						2130903367,
						2130903368,
						2130903369,
						2130903370,
						2130903371,
						2130903372,
						2130903373,
						2130903374,
						2130903375,
						2130903376,
						2130903377,
						2130903378,
						2130903379,
						2130903380,
						2130903381,
						2130903382,
						2130903383,
						2130903384,
						2130903386,
						2130903387,
						2130903388,
						2130903389,
						2130903390,
						2130903391,
						2130903392,
						2130903393,
						2130903396};

				ConstraintLayout_placeholder = new int[] {
						2130903202,
						2130903242};

				ConstraintSet = new int[] {
						16842948,
						16842960,
						16842972,
						16842996,
						16842997,
						16842999,
						16843000,
						16843001,
						16843002,
						16843551,
						16843552,
						16843553,
						16843554,
						16843555,
						16843556,
						16843557,
						16843558,
						16843559,
						16843560,
						16843701,
						16843702,
						16843770,
						16843840,
						2130903344,
						2130903345,
						2130903346,
						2130903347,
						2130903348,
						2130903349,
						2130903350,
						2130903351,
						2130903352,
						2130903353,
						2130903354,
						2130903355,
						2130903356,
						2130903357,
						2130903358,
						2130903359,
						2130903360,
						2130903361,
						2130903362,
						2130903363,
						2130903364,
						2130903365,
						2130903366,
						2130903367,
						2130903368,
						2130903369,
						2130903370,
						2130903371,
						2130903372,
						2130903373,
						2130903374,
						2130903375,
						2130903376,
						2130903377,
						2130903378,
						2130903379,
						2130903380,
						2130903381,
						2130903382,
						2130903383,
						2130903384,
						2130903386,
						2130903387,
						2130903388,
						2130903389,
						2130903390,
						2130903391,
						2130903392,
						2130903393};

				CoordinatorLayout = new int[] {
						2130903330,
						2130903513};

				CoordinatorLayout_Layout = new int[] {
						16842931,
						2130903339,
						2130903340,
						2130903341,
						2130903385,
						2130903394,
						2130903395};

				DesignTheme = new int[] {
						2130903110,
						2130903111};

				DrawerArrowToggle = new int[] {
						2130903082,
						2130903083,
						2130903097,
						2130903186,
						2130903234,
						2130903281,
						2130903502,
						2130903583};

				FloatingActionButton = new int[] {
						2130903095,
						2130903096,
						2130903106,
						2130903241,
						2130903260,
						2130903261,
						2130903288,
						2130903298,
						2130903421,
						2130903466,
						2130903476,
						2130903493,
						2130903622};

				FloatingActionButton_Behavior_Layout = new int[] {
						2130903100};

				FlowLayout = new int[] {
						2130903325,
						2130903401};

				FontFamily = new int[] {
						2130903271,
						2130903272,
						2130903273,
						2130903274,
						2130903275,
						2130903276};

				FontFamilyFont = new int[] {
						16844082,
						16844083,
						16844095,
						16844143,
						16844144,
						2130903269,
						2130903277,
						2130903278,
						2130903279,
						2130903612};

				ForegroundLinearLayout = new int[] {
						16843017,
						16843264,
						2130903280};

				GradientColor = new int[] {
						16843165,
						16843166,
						16843169,
						16843170,
						16843171,
						16843172,
						16843265,
						16843275,
						16844048,
						16844049,
						16844050,
						16844051};

				GradientColorItem = new int[] {
						16843173,
						16844052};

				LinearConstraintLayout = new int[] {
						16842948};

				LinearLayoutCompat = new int[] {
						16842927,
						16842948,
						16843046,
						16843047,
						16843048,
						2130903230,
						2130903232,
						2130903423,
						2130903492};

				LinearLayoutCompat_Layout = new int[] {
						16842931,
						16842996,
						16842997,
						16843137};

				ListPopupWindow = new int[] {
						16843436,
						16843437};

				LoadingImageView = new int[] {
						2130903173,
						2130903310,
						2130903311};

				MapAttrs = new int[] {
						2130903081,
						2130903134,
						2130903135,
						2130903136,
						2130903137,
						2130903138,
						2130903139,
						2130903140,
						2130903333,
						2130903334,
						2130903335,
						2130903336,
						2130903413,
						2130903416,
						2130903614,
						2130903615,
						2130903616,
						2130903617,
						2130903618,
						2130903619,
						2130903620,
						2130903621,
						2130903623,
						2130903638};

				MaterialButton = new int[] {
						16843191,
						16843192,
						16843193,
						16843194,
						2130903095,
						2130903096,
						2130903218,
						2130903299,
						2130903301,
						2130903302,
						2130903303,
						2130903305,
						2130903306,
						2130903476,
						2130903515,
						2130903516};

				MaterialCardView = new int[] {
						2130903515,
						2130903516};

				MaterialComponentsTheme = new int[] {
						2130903110,
						2130903111,
						2130903158,
						2130903168,
						2130903172,
						2130903187,
						2130903188,
						2130903194,
						2130903195,
						2130903197,
						2130903240,
						2130903268,
						2130903417,
						2130903418,
						2130903447,
						2130903479,
						2130903499,
						2130903550,
						2130903555,
						2130903556,
						2130903557,
						2130903558,
						2130903559,
						2130903560,
						2130903561,
						2130903562,
						2130903563,
						2130903564,
						2130903569,
						2130903574,
						2130903575,
						2130903580};

				MaterialSpinner = new int[] {
						2130903425,
						2130903426,
						2130903427,
						2130903428,
						2130903429,
						2130903430,
						2130903431,
						2130903432,
						2130903433,
						2130903434,
						2130903435,
						2130903436,
						2130903437,
						2130903438,
						2130903439,
						2130903440,
						2130903441,
						2130903442};

				MenuGroup = new int[] {
						16842766,
						16842960,
						16843156,
						16843230,
						16843231,
						16843232};

				MenuItem = new int[] {
						16842754,
						16842766,
						16842960,
						16843014,
						16843156,
						16843230,
						16843231,
						16843233,
						16843234,
						16843235,
						16843236,
						16843237,
						16843375,
						2130903053,
						2130903071,
						2130903072,
						2130903080,
						2130903203,
						2130903305,
						2130903306,
						2130903448,
						2130903491,
						2130903608};

				MenuView = new int[] {
						16842926,
						16843052,
						16843053,
						16843054,
						16843055,
						16843056,
						16843057,
						2130903465,
						2130903517};

				NavigationView = new int[] {
						16842964,
						16842973,
						16843039,
						2130903241,
						2130903283,
						2130903318,
						2130903319,
						2130903321,
						2130903323,
						2130903326,
						2130903329,
						2130903424};

				PopupWindow = new int[] {
						16843126,
						16843465,
						2130903449};

				PopupWindowBackgroundState = new int[] {
						2130903508};

				RecycleListView = new int[] {
						2130903450,
						2130903453};

				RecyclerView = new int[] {
						16842948,
						16842993,
						2130903262,
						2130903263,
						2130903264,
						2130903265,
						2130903266,
						2130903338,
						2130903475,
						2130903501,
						2130903507};

				ScrimInsetsFrameLayout = new int[] {
						2130903316};

				ScrollingViewBehavior_Layout = new int[] {
						2130903103};

				SearchView = new int[] {
						16842970,
						16843039,
						16843296,
						16843364,
						2130903174,
						2130903199,
						2130903225,
						2130903282,
						2130903307,
						2130903337,
						2130903469,
						2130903470,
						2130903484,
						2130903485,
						2130903518,
						2130903523,
						2130903625};

				SignInButton = new int[] {
						2130903129,
						2130903196,
						2130903477};

				SimpleSearchView = new int[] {
						2130903090,
						2130903091,
						2130903223,
						2130903291,
						2130903293,
						2130903308,
						2130903309,
						2130903315,
						2130903481,
						2130903482,
						2130903483,
						2130903487,
						2130903576,
						2130903613,
						2130903626,
						2130903627};

				Snackbar = new int[] {
						2130903499,
						2130903500};

				SnackbarLayout = new int[] {
						16843039,
						2130903241,
						2130903419};

				Spinner = new int[] {
						16842930,
						16843126,
						16843131,
						16843362,
						2130903463};

				StateListDrawable = new int[] {
						16843036,
						16843156,
						16843157,
						16843158,
						16843532,
						16843533};

				StateListDrawableItem = new int[] {
						16843161};

				SwitchCompat = new int[] {
						16843044,
						16843045,
						16843074,
						2130903494,
						2130903505,
						2130903524,
						2130903525,
						2130903527,
						2130903584,
						2130903585,
						2130903586,
						2130903609,
						2130903610,
						2130903611};

				TabItem = new int[] {
						16842754,
						16842994,
						16843087};

				TabLayout = new int[] {
						2130903528,
						2130903529,
						2130903530,
						2130903531,
						2130903532,
						2130903533,
						2130903534,
						2130903535,
						2130903536,
						2130903537,
						2130903538,
						2130903539,
						2130903540,
						2130903541,
						2130903542,
						2130903543,
						2130903544,
						2130903545,
						2130903546,
						2130903547,
						2130903548,
						2130903549,
						2130903551,
						2130903552,
						2130903553};

				TextAppearance = new int[] {
						16842901,
						16842902,
						16842903,
						16842904,
						16842906,
						16842907,
						16843105,
						16843106,
						16843107,
						16843108,
						16843692,
						2130903270,
						2130903554};

				TextInputLayout = new int[] {
						16842906,
						16843088,
						2130903112,
						2130903113,
						2130903114,
						2130903115,
						2130903116,
						2130903117,
						2130903118,
						2130903119,
						2130903120,
						2130903219,
						2130903220,
						2130903221,
						2130903222,
						2130903245,
						2130903246,
						2130903285,
						2130903286,
						2130903287,
						2130903292,
						2130903294,
						2130903295,
						2130903457,
						2130903458,
						2130903459,
						2130903460,
						2130903461};

				ThemeEnforcement = new int[] {
						16842804,
						2130903243,
						2130903244};

				Toolbar = new int[] {
						16842927,
						16843072,
						2130903126,
						2130903182,
						2130903183,
						2130903204,
						2130903205,
						2130903206,
						2130903207,
						2130903208,
						2130903209,
						2130903414,
						2130903415,
						2130903420,
						2130903444,
						2130903445,
						2130903463,
						2130903519,
						2130903520,
						2130903521,
						2130903592,
						2130903594,
						2130903595,
						2130903596,
						2130903597,
						2130903598,
						2130903599,
						2130903600,
						2130903601};

				View = new int[] {
						16842752,
						16842970,
						2130903451,
						2130903452,
						2130903582};

				ViewBackgroundHelper = new int[] {
						16842964,
						2130903095,
						2130903096};

				ViewStubCompat = new int[] {
						16842960,
						16842994,
						16842995};

				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable()
			{
			}
		}
		
		public class Xml
		{
			
			// aapt resource value: 0x7F110000
			public const int file_paths = 2131820544;
			
			// aapt resource value: 0x7F110001
			public const int xamarin_essentials_fileprovider_file_paths = 2131820545;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
