/*
 * Builds a drop-down region picker: the constructor fills a scrollable panel with one button per
 * region that Localization reports, sizes the panel from the item count, and shows the system's
 * region (or the configured default) on the main button. Clicking the main button toggles the list
 * through OpenOrCloseDropDown. That method keeps IsDropDownOpen and the visibility of the four
 * drop-down parts in step. Clicking an item shows its text, assigns it to Localization.CurRegion
 * and closes the list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VR_Dallavia_Installer
{
	/// <summary>
	/// AreaComboBox.xaml 的交互逻辑
	/// </summary>
	public partial class AreaComboBox : UserControl
	{
		#region Field

		/// <summary>
		/// Raised from the property callback when IsDropDownOpen actually changes value, with the
		/// old and new values in the event args.
		/// </summary>
		public event DependencyPropertyChangedEventHandler OnIsOpenValueChanged;

		private const double c_MarginTopBottom = 4;
		private bool m_IsOtherRegion = false;

		#endregion Field


		#region Property

		/// <summary>
		/// Defaults to true so that the OpenOrCloseDropDown(false) call in Init passes its equality
		/// check and really collapses the drop-down parts at start-up.
		/// </summary>
		public static readonly DependencyProperty IsDropDownOpenProperty =
			DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(AreaComboBox), new PropertyMetadata(true, new PropertyChangedCallback(OnIsDropDownOpenValChg)));

		private static void OnIsDropDownOpenValChg(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var instance = d as AreaComboBox;
			if(instance != null)
				instance.OnIsOpenValueChanged?.Invoke(d, e);
		}
		public bool IsDropDownOpen
		{
			get { return (bool)GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}

		public static readonly DependencyProperty MaxDropDownHeightProperty =
			DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(AreaComboBox), new PropertyMetadata(150.0));

		public double MaxDropDownHeight
		{
			get { return (double)GetValue(MaxDropDownHeightProperty); }
			set { SetValue(MaxDropDownHeightProperty, value); }
		}

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(AreaComboBox), new PropertyMetadata("Hello"));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public static readonly DependencyProperty ItemsProperty =
			DependencyProperty.Register("Items", typeof(ItemCollection), typeof(AreaComboBox), new PropertyMetadata(null));

		public ItemCollection Items
		{
			get { return (ItemCollection)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}

		#endregion Property



		public AreaComboBox()
		{
			this.InitializeComponent();
			Init();
		}


		private void Init()
		{
			OpenOrCloseDropDown(false);
			this.ContentPanel.Children.Clear();

			var allRegions = Localization.GetAllRegions();
			// With no regions the panel stays empty and neither the sizing nor SelectSystemRegion
			// runs, so the main button keeps its existing content.
			if (allRegions == null || allRegions.Count <= 0) return;
			foreach (var region in allRegions)
			{
				var dpBtn = CreateDPItem(region);
				this.ContentPanel.Children.Add(dpBtn);
			}
			this.DPCenter.Stretch = Stretch.Fill;
			const double DROPDOWN_ITEM_HEIGHT = 24;
			double marginTopBottom = c_MarginTopBottom;
			// Shifts the scroll viewer down by the top margin so the first item clears the top
			// edge; the same margin is counted twice in the whole height below.
			this.DPSV.SetValue(Canvas.TopProperty, (double)this.DPSV.GetValue(Canvas.TopProperty) + marginTopBottom);
			double wholeDPHeight = marginTopBottom * 2 + DROPDOWN_ITEM_HEIGHT * this.ContentPanel.Children.Count;
			double contentDPHeight = DROPDOWN_ITEM_HEIGHT * this.ContentPanel.Children.Count;

			// Example: 5 regions give 120 for the content and 128 in all; under a limit of 150 the
			// viewer is 120 high. With 8 regions (192) the viewer is capped at 150 and the centre
			// piece gets 158 minus the top and bottom pieces.
			if (contentDPHeight < MaxDropDownHeight)
			{
				this.DPSV.Height = contentDPHeight;
				this.DPCenter.Height = wholeDPHeight - this.DPTop.Height - this.DPBottom.Height;
			}
			else
			{
				this.DPSV.Height = MaxDropDownHeight;
				this.DPCenter.Height = MaxDropDownHeight + marginTopBottom * 2 - this.DPTop.Height - this.DPBottom.Height;
			}

			SelectSystemRegion();
		}

		private void SelectSystemRegion()
		{
			var systemRegion = Localization.GetRegionBySystem();
			if(systemRegion == null)
			{
				var defaultKey = DefaultValueMgr.GetDefaultValue(DefaultKey.Region);
				systemRegion = Localization.GetRegionByKey(defaultKey);
			}
			// Only the button text is set here; Localization.CurRegion is not assigned until the
			// user picks an item.
			this.DPMainBtn.Content = systemRegion;
		}

		private SYControlLibrary.SYButton CreateDPItem(string content)
		{
			var btn = new SYControlLibrary.SYButton()
			{
				FontFamily = new FontFamily("宋体"),
				FontSize = 12,
				AutoSize = false,
				Width = double.NaN,
				Height = 24,

				Content = content,
				ImageSource = "Res/DropMenu_Item.png",
				HorizontalContentAlignment = HorizontalAlignment.Left,
				Padding = new Thickness(8, 0, 0, 0),
			};

			btn.Click += DPItemBtn_Click;

			return btn;
		}


		public void OpenOrCloseDropDown(bool isOpen)
		{
			// Returns early when the state is unchanged, so the changed event is not raised and
			// the scroll position is kept.
			if (isOpen == this.IsDropDownOpen) return;
			this.IsDropDownOpen = isOpen;
			this.DPTop.Visibility = IsDropDownOpen ? Visibility.Visible : Visibility.Collapsed;
			this.DPCenter.Visibility = IsDropDownOpen ? Visibility.Visible : Visibility.Collapsed;
			this.DPBottom.Visibility = IsDropDownOpen ? Visibility.Visible : Visibility.Collapsed;
			this.DPSV.Visibility = IsDropDownOpen ? Visibility.Visible : Visibility.Collapsed;
			if(!isOpen)
			{
				// Resets scrolling on close so the list reopens at its first item.
				this.DPSV.ScrollToVerticalOffset(0);
			}
		}


		private void DPMainBtn_Click(object sender, RoutedEventArgs e)
		{
			OpenOrCloseDropDown(!IsDropDownOpen);
		}

		private void DPItemBtn_Click(object sender, RoutedEventArgs e)
		{
			m_IsOtherRegion = false;
			var item = sender as SYControlLibrary.SYButton;
			this.DPMainBtn.Content = item.Content;
			// Setting CurRegion switches the language to the region's first listed section and
			// raises the language and region events; picking the current region again changes
			// nothing.
			Localization.CurRegion = item.Content.ToString();
			OpenOrCloseDropDown(false);	
		}
	}
}
