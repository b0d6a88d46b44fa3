using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TorriRa.UI.Appearance
{
	/// <summary>
	/// This contains all of the Styles information
	/// </summary>
	public partial class Styles : ResourceDictionary
	{
		/// <summary>
		/// Access to the Instance of this class
		/// </summary>
		public static readonly Styles Instance = new Styles();

		/// <summary>
		/// Constructor
		/// </summary>
		public Styles()
		{
			// Loads the XAML dictionary, so every lookup by key below depends on entries defined
			// there.
			InitializeComponent();
		}

		public static Style ContactListGroupNameTextBoxStyle
		{
			get
			{
				// The as cast returns null instead of throwing when the key is missing or is not a
				// Style.
				return Instance["ContactListGroupNameTextBoxStyle"] as Style;
			}
		}

		/// <summary>
		/// This is used to define a global look and feel style for Report Item Editing mode
		/// </summary>
		public static Style ReportItemsHostEditModeStyle
		{
			get
			{
				return Instance["ReportItemsHostEditModeStyle"] as Style;
			}
		}

		/// <summary>
		/// This is used to define a global look and feel style for Report Item View mode
		/// </summary>
		public static Style ReportItemsHostViewModeStyle
		{
			get
			{
				return Instance["ReportItemsHostViewModeStyle"] as Style;
			}
		}

		/// <summary>
		/// This is used to define a color for the property dialog box object that is displayed to the user - Light Blue
		/// </summary>
		public static Color PropertyDialogBox_BackgroundColor
		{
			get
			{
				// An unboxing cast, so a missing key or a non-Color entry throws here.
				return (Color)Instance["PropertyDialogBox_BackgroundColor"];
			}
		}

		/// <summary>
		/// Built once on first use and then shared, so all callers get the same brush instance.
		/// </summary>
		private static Brush _PropertyDialogBox_Background = null;
		/// <summary>
		/// This is used to define a Brush for the Property Dialog Box - Built on PropertyDialogBox_BackgroundColor
		/// </summary>
		public static Brush PropertyDialogBox_Background
		{
			get
			{
				if (null == _PropertyDialogBox_Background)
				{
					_PropertyDialogBox_Background = new SolidColorBrush(PropertyDialogBox_BackgroundColor);
				}
				return _PropertyDialogBox_Background;
			}
		}

		/// <summary>
		/// This is used to define a color for the selected items border - Blue
		/// </summary>
		public static Color SelectionAdornerBorderColor
		{
			get
			{
				return _SelectionAdornerBorderColor;
			}
		}

		/// <summary>
		/// This is used to define a color for the circles that are in the corners of selected report objects; - Light Blue
		/// </summary>
		public static Color SelectionAdornerCirclesFillColor
		{
			get
			{
				return _SelectionAdornerCirclesFillColor;
			}
		}

		/// <summary>
		/// This is used to define a color for the circles border - Gray
		/// </summary>
		public static Color SelectionAdornerCirclesBorderColor
		{
			get
			{
				return _SelectionAdornerCirclesBorderColor;
			}
		}

		/// <summary>
		/// These selection colours are fixed in code and do not come from the resource dictionary,
		/// so changing the XAML does not affect them.
		/// </summary>
		private static Color _SelectionAdornerBorderColor = Color.FromArgb(0xFF, 0x4D, 0x73, 0x99);
		private static Color _SelectionAdornerCirclesFillColor = Color.FromArgb(0xFF, 0xC2, 0xF2, 0xF7);
		private static Color _SelectionAdornerCirclesBorderColor = Color.FromArgb(0xFF, 0x77, 0x7D, 0x87);

		/// <summary>
		/// This is the left most color of the panel back ground
		/// </summary>
		public static Color PanelBackgroundFade_StartColor
		{
			get
			{
				return (Color)Instance["PanelBackgroundFade_StartColor"];
			}
		}

		/// <summary>
		/// This is the right most color of the panel back ground
		/// </summary>
		public static Color PanelBackgroundFade_EndColor
		{
			get
			{
				return (Color)Instance["PanelBackgroundFade_EndColor"];
			}
		}

		/// <summary>
		/// This is the context menu style 
		/// </summary>
		public static Style Office2007ContextMenuStyle
		{
			get
			{
				// A direct cast, unlike the as casts above, so a missing or mistyped resource
				// throws instead of returning null.
				return (Style)Instance["Office2007ContextMenuStyle"];
			}
		}

		/// <summary>
		/// This is the "Fx" button style 
		/// </summary>
		public static Style ExpressionButtonStyle
		{
			get
			{
				return (Style)Instance["ExpressionButtonStyle"];
			}
		}

		/// <summary>
		/// Style for OK/Cancel buttons on property dialogs
		/// </summary>
		public static Style StandardPropertyDialogButtonHeightWidthStyle
		{
			get
			{
				return (Style)Instance["StandardPropertyDialogButtonHeightWidthStyle"];
			}
		}
	}
}
