/*
 * Builds the row templates for a Telerik list of attachments. A read-only variant shows a download
 * icon, and an editable variant shows upload, delete and download icons. Both start from one
 * shared three-column grid that shows a bound file icon and file name. Each variant then adds its
 * action icons to the third column and wraps the grid in a shadowed frame inside a
 * ListViewTemplateCell. Taps go to the page's DownloadAttachment_Tapped and Delete_Tapped
 * handlers.
 */
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelteNo.HelpDesk.CustomControls;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using static Xamarin.Forms.Application;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Xamarin.Essentials;
using Telerik.XamarinForms.DataControls.ListView;

namespace MelteNo.HelpDesk
{
	public partial class HelpDeskDetailPage : ContentPage
	{
		private DataTemplate CreateAttachmentTemplate()
		{
			// The lambda runs once per cell the list creates, so every row gets its own images and
			// gesture recognizers rather than sharing them.
			return new DataTemplate(() =>
			{
				// Star widths 1:7:2 out of 10 give the icon 10%, the name 70% and the action
				// column 20%.
				var grid = CreateAttachmentGrid(7, 2);

				var downloadImage = new Image
				{
					Source = "ic_download.png",
					StyleId = "DownloadAttachment_Tapped",
					Margin = new Thickness(0, 0, 5, 0),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.EndAndExpand
				};
				var downloadTap = new TapGestureRecognizer();
				downloadTap.Tapped += DownloadAttachment_Tapped;
				downloadImage.GestureRecognizers.Add(downloadTap);
				// Row 0, column 2 puts the icon in the action column beside the name.
				Grid.SetRow(downloadImage, 0);
				Grid.SetColumn(downloadImage, 2);
				grid.Children.Add(downloadImage);

				return CreateAttachmentCell(grid);
			});
		}

		private DataTemplate CreateEditableAttachmentTemplate()
		{
			return new DataTemplate(() =>
			{
				// Here 1:6.8:2.2 gives 10%, 68% and 22%, leaving a wider action column for three
				// icons spaced 10 apart.
				var grid = CreateAttachmentGrid(6.8, 2.2);

				var actions = new StackLayout
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Orientation = StackOrientation.Horizontal,
					Margin = new Thickness(0, 0, 5, 0),
					Spacing = 10
				};
				// Only the stack is placed in the grid; its icons flow left to right inside column
				// 2.
				Grid.SetRow(actions, 0);
				Grid.SetColumn(actions, 2);

				var uploadImage = new Image
				{
					Source = "ic_upload.png",
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// The icon is visible only while the row item's Isuploading is true; binding paths
				// match property names case-sensitively.
				uploadImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Isuploading"));
				actions.Children.Add(uploadImage);

				var deleteImage = new Image
				{
					Source = "ic_delete.png",
					StyleId = "Delete_Tapped",
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// Delete is shown and tappable only when the item's IsLocalAttachment is true.
				deleteImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLocalAttachment"));
				var deleteTap = new TapGestureRecognizer();
				deleteTap.Tapped += Delete_Tapped;
				deleteImage.GestureRecognizers.Add(deleteTap);
				actions.Children.Add(deleteImage);

				var downloadImage = new Image
				{
					Source = "ic_download.png",
					StyleId = "DownloadAttachment_Tapped",
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// Download has no visibility binding, so it shows on every editable row.
				var downloadTap = new TapGestureRecognizer();
				downloadTap.Tapped += DownloadAttachment_Tapped;
				downloadImage.GestureRecognizers.Add(downloadTap);
				actions.Children.Add(downloadImage);

				grid.Children.Add(actions);

				return CreateAttachmentCell(grid);
			});
		}

		private static Grid CreateAttachmentGrid(double nameWidth, double actionWidth)
		{
			var grid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 10, 0, 10),
				BackgroundColor = Color.FromHex("#F8FCFF")
			};
			// The first column holds the file-type icon at one star.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(nameWidth, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(actionWidth, GridUnitType.Star) });

			var fileImage = new Image
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// These bindings set no Source, so they resolve against the BindingContext the list
			// assigns to each row.
			fileImage.SetBinding(Image.SourceProperty, new Binding("FileImage"));
			Grid.SetRow(fileImage, 0);
			Grid.SetColumn(fileImage, 0);
			grid.Children.Add(fileImage);

			var fileNameLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			fileNameLabel.SetBinding(Label.TextProperty, new Binding("FileName"));
			Grid.SetRow(fileNameLabel, 0);
			Grid.SetColumn(fileNameLabel, 1);
			grid.Children.Add(fileNameLabel);

			return grid;
		}

		private static ListViewTemplateCell CreateAttachmentCell(Grid content)
		{
			var frame = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0),
				HasShadow = true,
				BackgroundColor = Color.FromHex("#F7FBFE"),
				Margin = new Thickness(3),
				Content = content
			};

			// The frame has zero padding, so the grid's own 10-unit top and bottom margin supplies
			// the spacing inside the card.
			return new ListViewTemplateCell { View = frame };
		}
	}
}
