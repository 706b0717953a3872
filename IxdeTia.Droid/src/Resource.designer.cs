#pragma warning disable 1591

namespace IxdeTia {
	
	
	public partial class Resource {
		
		public partial class Attribute {
			
			public const int colorPrimary = 0x7f03020b;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Drawable {
			
			public const int add = 0x7f070000;
			public const int adddetails = 0x7f070001;
			public const int addlist = 0x7f070002;
			public const int addo = 0x7f070003;
			public const int addtimer = 0x7f070004;
			public const int addtologbook = 0x7f070005;
			public const int assessment = 0x7f070006;
			public const int back = 0x7f070007;
			public const int benchmark = 0x7f070008;
			public const int blackStar = 0x7f070009;
			public const int blocked = 0x7f07000a;
			public const int bluetooth = 0x7f07000b;
			public const int bluetoothlarge = 0x7f07000c;
			public const int buildo = 0x7f07000d;
			public const int calendar = 0x7f07000e;
			public const int cancel = 0x7f07000f;
			public const int cell_item_selected = 0x7f070010;
			public const int cell_item_unselected = 0x7f070011;
			public const int circle = 0x7f070012;
			public const int clearfilter = 0x7f070013;
			public const int climb = 0x7f070014;
			public const int climbo = 0x7f070015;
			public const int close = 0x7f070016;
			public const int comment = 0x7f070017;
			public const int complete = 0x7f070018;
			public const int custom = 0x7f070019;
			public const int delete = 0x7f07001a;
			public const int directoryo = 0x7f07001b;
			public const int downArrow = 0x7f07001c;
			public const int favourite = 0x7f07001d;
			public const int filter = 0x7f07001e;
			public const int first = 0x7f07001f;
			public const int flash = 0x7f070020;
			public const int forward = 0x7f070021;
			public const int goback = 0x7f070022;
			public const int help = 0x7f070023;
			public const int holdso = 0x7f070024;
			public const int homebutton = 0x7f070025;
			public const int homedeadhang = 0x7f070026;
			public const int hud_background = 0x7f070027;
			public const int iBoardBlue = 0x7f070028;
			public const int itemSelected = 0x7f070029;
			public const int left = 0x7f07002a;
			public const int lightson = 0x7f07002b;
			public const int link = 0x7f07002c;
			public const int listo = 0x7f07002d;
			public const int listviewselector = 0x7f07002e;
			public const int listviewselector_problems = 0x7f07002f;
			public const int listviewselector_setter = 0x7f070030;
			public const int listviewselector_settings = 0x7f070031;
			public const int logbook = 0x7f070032;
			public const int logbooko = 0x7f070033;
			public const int logo = 0x7f070034;
			public const int logouto = 0x7f070035;
			public const int map = 0x7f070036;
			public const int masters = 0x7f070037;
			public const int message = 0x7f070038;
			public const int minus = 0x7f070039;
			public const int moon2016 = 0x7f07003a;
			public const int moonboard = 0x7f07003b;
			public const int MoonLogo = 0x7f07003c;
			public const int moonLogo = 0x7f07003d;
			public const int moonlogoheader = 0x7f07003e;
			public const int MoonSearchClearSmall = 0x7f07003f;
			public const int more = 0x7f070040;
			public const int mylists = 0x7f070041;
			public const int mymoonboard = 0x7f070042;
			public const int overflow = 0x7f070043;
			public const int pending = 0x7f070044;
			public const int progressimage = 0x7f070045;
			public const int RangeSliderButton = 0x7f070046;
			public const int rankingBackground = 0x7f070047;
			public const int rankingo = 0x7f070048;
			public const int rating = 0x7f070049;
			public const int received = 0x7f07004a;
			public const int refresh = 0x7f07004b;
			public const int reset = 0x7f07004c;
			public const int right = 0x7f07004d;
			public const int round_button_shape = 0x7f07004e;
			public const int rounded_edittext = 0x7f07004f;
			public const int search = 0x7f070050;
			public const int searchproblem = 0x7f070051;
			public const int setter = 0x7f070052;
			public const int settingso = 0x7f070053;
			public const int share = 0x7f070054;
			public const int sharelink = 0x7f070055;
			public const int sharelinko = 0x7f070056;
			public const int sharelist = 0x7f070057;
			public const int sharelisto = 0x7f070058;
			public const int sharelogbook = 0x7f070059;
			public const int shareo = 0x7f07005a;
			public const int SideDrawer_Menu = 0x7f07005b;
			public const int slider_menu_container = 0x7f07005c;
			public const int sort = 0x7f07005d;
			public const int summary = 0x7f07005e;
			public const int tick = 0x7f07005f;
			public const int timer = 0x7f070060;
			public const int timero = 0x7f070061;
			public const int toggle = 0x7f070062;
			public const int transparent = 0x7f070063;
			public const int transparentStar = 0x7f070064;
			public const int upArrow = 0x7f070065;
			public const int usero = 0x7f070066;
			public const int userso = 0x7f070067;
			public const int video = 0x7f070068;
			public const int videoo = 0x7f070069;
			public const int viewlogbook = 0x7f07006a;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			public const int foot = 0x7f07006b;
			public const int h1 = 0x7f07006c;
			public const int h2 = 0x7f07006d;
			public const int h3 = 0x7f07006e;
			public const int h4 = 0x7f07006f;
			public const int h5 = 0x7f070070;
			public const int h6 = 0x7f070071;
			public const int h7 = 0x7f070072;
			public const int h8 = 0x7f070073;
			public const int h9 = 0x7f070074;
			public const int h10 = 0x7f070075;
			public const int h11 = 0x7f070076;
			public const int h12 = 0x7f070077;
			public const int h13 = 0x7f070078;
			public const int h14 = 0x7f070079;
			public const int h15 = 0x7f07007a;
			public const int h16 = 0x7f07007b;
			public const int h17 = 0x7f07007c;
			public const int h18 = 0x7f07007d;
			public const int h19 = 0x7f07007e;
			public const int h20 = 0x7f07007f;
			public const int h21 = 0x7f070080;
			public const int h22 = 0x7f070081;
			public const int h23 = 0x7f070082;
			public const int h24 = 0x7f070083;
			public const int h25 = 0x7f070084;
			public const int h26 = 0x7f070085;
			public const int h27 = 0x7f070086;
			public const int h28 = 0x7f070087;
			public const int h29 = 0x7f070088;
			public const int h30 = 0x7f070089;
			public const int h31 = 0x7f07008a;
			public const int h32 = 0x7f07008b;
			public const int h33 = 0x7f07008c;
			public const int h34 = 0x7f07008d;
			public const int h35 = 0x7f07008e;
			public const int h36 = 0x7f07008f;
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			public const int addButton = 0x7f080000;
			public const int addGroup = 0x7f080001;
			public const int addImageButton = 0x7f080002;
			public const int approvalLayout = 0x7f080003;
			public const int ascent = 0x7f080004;
			public const int ascentImage = 0x7f080005;
			public const int background_shape = 0x7f080006;
			public const int benchmarkImage = 0x7f080007;
			public const int cityAndCountry = 0x7f080008;
			public const int climber = 0x7f080009;
			public const int comment = 0x7f08000a;
			public const int configuration = 0x7f08000b;
			public const int count = 0x7f08000c;
			public const int date = 0x7f08000d;
			public const int dateClimbed = 0x7f08000e;
			public const int deleteButton = 0x7f08000f;
			public const int deleteImageButton = 0x7f080010;
			public const int denied = 0x7f080011;
			public const int description = 0x7f080012;
			public const int doneView = 0x7f080013;
			public const int globalRanking = 0x7f080014;
			public const int grade = 0x7f080015;
			public const int holdImage = 0x7f080016;
			public const int holdNumber = 0x7f080017;
			public const int icon = 0x7f080018;
			public const int image = 0x7f080019;
			public const int itemContainer = 0x7f08001a;
			public const int lblTitleTextView = 0x7f08001b;
			public const int method = 0x7f08001c;
			public const int moonBoardImage = 0x7f08001d;
			public const int moonBoardName = 0x7f08001e;
			public const int myAddButton = 0x7f08001f;
			public const int myAddGroup = 0x7f080020;
			public const int myAscent = 0x7f080021;
			public const int myRating = 0x7f080022;
			public const int name = 0x7f080023;
			public const int nickname = 0x7f080024;
			public const int numberOfTries = 0x7f080025;
			public const int pendingDeleteLayout = 0x7f080026;
			public const int position = 0x7f080027;
			public const int problemCount = 0x7f080028;
			public const int problemCountTextView = 0x7f080029;
			public const int problemWrap = 0x7f08002a;
			public const int ratingLayout = 0x7f08002b;
			public const int regradeImage = 0x7f08002c;
			public const int repeats = 0x7f08002d;
			public const int rotatedHoldImage = 0x7f08002e;
			public const int rotateHold = 0x7f08002f;
			public const int score = 0x7f080030;
			public const int setby = 0x7f080031;
			public const int shareImageButton = 0x7f080032;
			public const int star1 = 0x7f080033;
			public const int star2 = 0x7f080034;
			public const int star3 = 0x7f080035;
			public const int summary = 0x7f080036;
			public const int text = 0x7f080037;
			public const int total = 0x7f080038;
			public const int userStar1 = 0x7f080039;
			public const int userStar2 = 0x7f08003a;
			public const int userStar3 = 0x7f08003b;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			public const int LogbookTableHeader = 0x7f0b0000;
			public const int LogbookTableItem = 0x7f0b0001;
			public const int MyListChildViewCell = 0x7f0b0002;
			public const int MyListHeaderViewCell = 0x7f0b0003;
			public const int SelectionDialogHeaderViewCell = 0x7f0b0004;
			public const int SelectionDialogViewCell = 0x7f0b0005;
			public const int tem_directory = 0x7f0b0006;
			public const int tem_holdsetup = 0x7f0b0007;
			public const int tem_logbook = 0x7f0b0008;
			public const int tem_logbookComment = 0x7f0b0009;
			public const int tem_logbookDate = 0x7f0b000a;
			public const int tem_logbookHeader = 0x7f0b000b;
			public const int tem_menu = 0x7f0b000c;
			public const int tem_menuHeader = 0x7f0b000d;
			public const int tem_moonBoardContact = 0x7f0b000e;
			public const int tem_moonBoardUser = 0x7f0b000f;
			public const int tem_myproblem = 0x7f0b0010;
			public const int tem_problem = 0x7f0b0011;
			public const int tem_ranking = 0x7f0b0012;
			public const int tem_setter = 0x7f0b0013;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Style {
			
			public const int MoonTheme = 0x7f0f0000;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Styleable {
			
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
			public static int[] FriendViewCell;
			public static int[] GradientColor;
			public static int[] GradientColorItem;
			public static int[] LinearLayoutCompat;
			public static int[] LinearLayoutCompat_Layout;
			public static int[] ListPopupWindow;
			public static int[] LoadingImageView;
			public static int[] MaterialButton;
			public static int[] MaterialCardView;
			public static int[] MaterialComponentsTheme;
			public static int[] MediaRouteButton;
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
			public static int[] SfPicker;
			public static int[] SignInButton;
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
			
			static Styleable() {
				ActionBar = new int[] {
						2130903089,
						2130903090,
						2130903091,
						2130903188,
						2130903189,
						2130903190,
						2130903191,
						2130903192,
						2130903193,
						2130903207,
						2130903212,
						2130903213,
						2130903224,
						2130903267,
						2130903272,
						2130903277,
						2130903278,
						2130903280,
						2130903292,
						2130903302,
						2130903337,
						2130903362,
						2130903405,
						2130903409,
						2130903410,
						2130903457,
						2130903460,
						2130903529,
						2130903539};
				ActionBarLayout = new int[] {
						16842931};
				ActionMenuItemView = new int[] {
						16843071};
				ActionMenuView = new int[] {
						-1};
				ActionMode = new int[] {
						2130903089,
						2130903090,
						2130903168,
						2130903267,
						2130903460,
						2130903539};
				ActivityChooserView = new int[] {
						2130903229,
						2130903293};
				AlertDialog = new int[] {
						16842994,
						2130903122,
						2130903123,
						2130903328,
						2130903329,
						2130903359,
						2130903433,
						2130903434};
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
						2130903224,
						2130903230,
						2130903323};
				AppBarLayoutStates = new int[] {
						2130903447,
						2130903448,
						2130903449,
						2130903450};
				AppBarLayout_Layout = new int[] {
						2130903321,
						2130903322};
				AppCompatImageView = new int[] {
						16843033,
						2130903444,
						2130903527,
						2130903528};
				AppCompatSeekBar = new int[] {
						16843074,
						2130903524,
						2130903525,
						2130903526};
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
						2130903084,
						2130903085,
						2130903086,
						2130903087,
						2130903088,
						2130903250,
						2130903253,
						2130903310,
						2130903324,
						2130903492};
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
						2130903083,
						2130903102,
						2130903116,
						2130903117,
						2130903118,
						2130903119,
						2130903120,
						2130903125,
						2130903126,
						2130903136,
						2130903141,
						2130903174,
						2130903175,
						2130903176,
						2130903177,
						2130903178,
						2130903179,
						2130903180,
						2130903181,
						2130903182,
						2130903185,
						2130903200,
						2130903209,
						2130903210,
						2130903211,
						2130903214,
						2130903216,
						2130903219,
						2130903220,
						2130903221,
						2130903222,
						2130903223,
						2130903277,
						2130903291,
						2130903326,
						2130903327,
						2130903330,
						2130903331,
						2130903332,
						2130903333,
						2130903334,
						2130903335,
						2130903336,
						2130903370,
						2130903371,
						2130903372,
						2130903404,
						2130903406,
						2130903413,
						2130903414,
						2130903415,
						2130903416,
						2130903425,
						2130903426,
						2130903427,
						2130903428,
						2130903441,
						2130903442,
						2130903464,
						2130903503,
						2130903504,
						2130903505,
						2130903506,
						2130903508,
						2130903509,
						2130903510,
						2130903511,
						2130903514,
						2130903515,
						2130903541,
						2130903542,
						2130903543,
						2130903544,
						2130903551,
						2130903553,
						2130903554,
						2130903555,
						2130903556,
						2130903557,
						2130903558,
						2130903559,
						2130903560,
						2130903561,
						2130903562};
				BottomAppBar = new int[] {
						2130903092,
						2130903239,
						2130903240,
						2130903241,
						2130903242,
						2130903273};
				BottomNavigationView = new int[] {
						2130903224,
						2130903296,
						2130903298,
						2130903300,
						2130903301,
						2130903305,
						2130903306,
						2130903307,
						2130903309,
						2130903358};
				BottomSheetBehavior_Layout = new int[] {
						2130903096,
						2130903097,
						2130903099,
						2130903100};
				ButtonBarLayout = new int[] {
						2130903078};
				CardView = new int[] {
						16843071,
						16843072,
						2130903129,
						2130903130,
						2130903131,
						2130903132,
						2130903133,
						2130903134,
						2130903194,
						2130903195,
						2130903196,
						2130903197,
						2130903198};
				Chip = new int[] {
						16842804,
						16842923,
						16843039,
						16843087,
						16843237,
						2130903138,
						2130903139,
						2130903140,
						2130903142,
						2130903143,
						2130903144,
						2130903146,
						2130903147,
						2130903148,
						2130903149,
						2130903150,
						2130903151,
						2130903156,
						2130903157,
						2130903158,
						2130903161,
						2130903162,
						2130903163,
						2130903164,
						2130903165,
						2130903166,
						2130903167,
						2130903271,
						2130903281,
						2130903285,
						2130903418,
						2130903431,
						2130903516,
						2130903518};
				ChipGroup = new int[] {
						2130903137,
						2130903152,
						2130903153,
						2130903154,
						2130903435,
						2130903436};
				CollapsingToolbarLayout = new int[] {
						2130903171,
						2130903172,
						2130903199,
						2130903231,
						2130903232,
						2130903233,
						2130903234,
						2130903235,
						2130903236,
						2130903237,
						2130903420,
						2130903422,
						2130903452,
						2130903529,
						2130903530,
						2130903540};
				CollapsingToolbarLayout_Layout = new int[] {
						2130903316,
						2130903317};
				ColorStateListItem = new int[] {
						16843173,
						16843551,
						2130903079};
				CompoundButton = new int[] {
						16843015,
						2130903127,
						2130903128};
				CoordinatorLayout = new int[] {
						2130903308,
						2130903451};
				CoordinatorLayout_Layout = new int[] {
						16842931,
						2130903313,
						2130903314,
						2130903315,
						2130903318,
						2130903319,
						2130903320};
				DesignTheme = new int[] {
						2130903105,
						2130903106};
				DrawerArrowToggle = new int[] {
						2130903081,
						2130903082,
						2130903094,
						2130903173,
						2130903217,
						2130903264,
						2130903440,
						2130903520};
				FloatingActionButton = new int[] {
						2130903092,
						2130903093,
						2130903101,
						2130903224,
						2130903243,
						2130903244,
						2130903271,
						2130903279,
						2130903343,
						2130903408,
						2130903418,
						2130903431,
						2130903550};
				FloatingActionButton_Behavior_Layout = new int[] {
						2130903095};
				FlowLayout = new int[] {
						2130903303,
						2130903325};
				FontFamily = new int[] {
						2130903254,
						2130903255,
						2130903256,
						2130903257,
						2130903258,
						2130903259};
				FontFamilyFont = new int[] {
						16844082,
						16844083,
						16844095,
						16844143,
						16844144,
						2130903252,
						2130903260,
						2130903261,
						2130903262,
						2130903549};
				ForegroundLinearLayout = new int[] {
						16843017,
						16843264,
						2130903263};
				FriendViewCell = new int[] {
						-1};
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
				LinearLayoutCompat = new int[] {
						16842927,
						16842948,
						16843046,
						16843047,
						16843048,
						2130903213,
						2130903215,
						2130903344,
						2130903430};
				LinearLayoutCompat_Layout = new int[] {
						16842931,
						16842996,
						16842997,
						16843137};
				ListPopupWindow = new int[] {
						16843436,
						16843437};
				LoadingImageView = new int[] {
						2130903160,
						2130903289,
						2130903290};
				MaterialButton = new int[] {
						16843191,
						16843192,
						16843193,
						16843194,
						2130903092,
						2130903093,
						2130903202,
						2130903280,
						2130903282,
						2130903283,
						2130903284,
						2130903286,
						2130903287,
						2130903418,
						2130903453,
						2130903454};
				MaterialCardView = new int[] {
						2130903453,
						2130903454};
				MaterialComponentsTheme = new int[] {
						2130903105,
						2130903106,
						2130903145,
						2130903155,
						2130903159,
						2130903174,
						2130903175,
						2130903181,
						2130903182,
						2130903184,
						2130903223,
						2130903251,
						2130903339,
						2130903340,
						2130903363,
						2130903421,
						2130903437,
						2130903488,
						2130903493,
						2130903494,
						2130903495,
						2130903496,
						2130903497,
						2130903498,
						2130903499,
						2130903500,
						2130903501,
						2130903502,
						2130903507,
						2130903512,
						2130903513,
						2130903517};
				MediaRouteButton = new int[] {
						16843071,
						16843072,
						2130903238,
						2130903347};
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
						2130903187,
						2130903286,
						2130903287,
						2130903364,
						2130903429,
						2130903545};
				MenuView = new int[] {
						16842926,
						16843052,
						16843053,
						16843054,
						16843055,
						16843056,
						16843057,
						2130903407,
						2130903455};
				NavigationView = new int[] {
						16842964,
						16842973,
						16843039,
						2130903224,
						2130903266,
						2130903296,
						2130903297,
						2130903299,
						2130903301,
						2130903304,
						2130903307,
						2130903358};
				PopupWindow = new int[] {
						16843126,
						16843465,
						2130903365};
				PopupWindowBackgroundState = new int[] {
						2130903446};
				RecycleListView = new int[] {
						2130903366,
						2130903369};
				RecyclerView = new int[] {
						16842948,
						16842993,
						2130903245,
						2130903246,
						2130903247,
						2130903248,
						2130903249,
						2130903312,
						2130903417,
						2130903439,
						2130903445};
				ScrimInsetsFrameLayout = new int[] {
						2130903294};
				ScrollingViewBehavior_Layout = new int[] {
						2130903098};
				SearchView = new int[] {
						16842970,
						16843039,
						16843296,
						16843364,
						2130903161,
						2130903186,
						2130903208,
						2130903265,
						2130903288,
						2130903311,
						2130903411,
						2130903412,
						2130903423,
						2130903424,
						2130903456,
						2130903461,
						2130903552};
				SfPicker = new int[] {
						2130903378,
						2130903379,
						2130903380,
						2130903381,
						2130903382,
						2130903383,
						2130903384,
						2130903385,
						2130903386,
						2130903387,
						2130903388,
						2130903389,
						2130903390,
						2130903391,
						2130903392,
						2130903393,
						2130903394,
						2130903395,
						2130903396,
						2130903397,
						2130903398,
						2130903399,
						2130903400,
						2130903401,
						2130903402,
						2130903403};
				SignInButton = new int[] {
						2130903124,
						2130903183,
						2130903419};
				Snackbar = new int[] {
						2130903437,
						2130903438};
				SnackbarLayout = new int[] {
						16843039,
						2130903224,
						2130903341};
				Spinner = new int[] {
						16842930,
						16843126,
						16843131,
						16843362,
						2130903405};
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
						2130903432,
						2130903443,
						2130903462,
						2130903463,
						2130903465,
						2130903521,
						2130903522,
						2130903523,
						2130903546,
						2130903547,
						2130903548};
				TabItem = new int[] {
						16842754,
						16842994,
						16843087};
				TabLayout = new int[] {
						2130903466,
						2130903467,
						2130903468,
						2130903469,
						2130903470,
						2130903471,
						2130903472,
						2130903473,
						2130903474,
						2130903475,
						2130903476,
						2130903477,
						2130903478,
						2130903479,
						2130903480,
						2130903481,
						2130903482,
						2130903483,
						2130903484,
						2130903485,
						2130903486,
						2130903487,
						2130903489,
						2130903490,
						2130903491};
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
						2130903253,
						2130903492};
				TextInputLayout = new int[] {
						16842906,
						16843088,
						2130903107,
						2130903108,
						2130903109,
						2130903110,
						2130903111,
						2130903112,
						2130903113,
						2130903114,
						2130903115,
						2130903203,
						2130903204,
						2130903205,
						2130903206,
						2130903227,
						2130903228,
						2130903268,
						2130903269,
						2130903270,
						2130903274,
						2130903275,
						2130903276,
						2130903373,
						2130903374,
						2130903375,
						2130903376,
						2130903377};
				ThemeEnforcement = new int[] {
						16842804,
						2130903225,
						2130903226};
				Toolbar = new int[] {
						16842927,
						16843072,
						2130903121,
						2130903169,
						2130903170,
						2130903188,
						2130903189,
						2130903190,
						2130903191,
						2130903192,
						2130903193,
						2130903337,
						2130903338,
						2130903342,
						2130903360,
						2130903361,
						2130903405,
						2130903457,
						2130903458,
						2130903459,
						2130903529,
						2130903531,
						2130903532,
						2130903533,
						2130903534,
						2130903535,
						2130903536,
						2130903537,
						2130903538};
				View = new int[] {
						16842752,
						16842970,
						2130903367,
						2130903368,
						2130903519};
				ViewBackgroundHelper = new int[] {
						16842964,
						2130903092,
						2130903093};
				ViewStubCompat = new int[] {
						16842960,
						16842994,
						16842995};
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f070000
			public const int provider_paths = 2131755008;
			
			// aapt resource value: 0x7f070001
			public const int xamarin_essentials_fileprovider_file_paths = 2131755009;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
