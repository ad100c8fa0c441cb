/*
 * Builds a code-defined item template that renders each item as a bordered horizontal row with a
 * bound name label and a tappable icon glyph. The icon font comes from FindResource, which checks
 * the page's resources before the application's.
 */
using System;
using System.ComponentModel;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk
{
	public partial class HelpDeskListingPage : ContentPage
	{
		#region Data Template(s)
		/// <summary>
		/// Item template showing the display name inside a rounded border with a tappable icon
		/// </summary>
		private DataTemplate CreateDisplayNameTemplate()
		{
			// The factory runs for each realized item, so each item gets fresh views and
			// recognizers, and FindResource runs per item rather than once when the template is
			// created.
			return new DataTemplate(() =>
			{
				var border = new RadBorder
				{
					BorderColor = Color.FromRgb(6, 105, 205),
					BorderThickness = new Thickness(1),
					CornerRadius = new Thickness(10),
					BackgroundColor = Color.White,
					Margin = new Thickness(3)
				};

				var content = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Margin = new Thickness(3, 2, 3, 2)
				};

				var nameLabel = new Label
				{
					TextColor = Color.FromRgb(110, 110, 110),
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center
				};
				// The binding resolves against each item's binding context.
				nameLabel.SetBinding(Label.TextProperty, "DisplayName");
				content.Children.Add(nameLabel);

				var iconContainer = new StackLayout
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// The container and the glyph each get their own recognizer, so the glyph and the
				// space around it are wired to different handlers.
				var containerTap = new TapGestureRecognizer();
				containerTap.Tapped += RemoveTokenContainer_Tapped;
				iconContainer.GestureRecognizers.Add(containerTap);

				var iconLabel = new Label
				{
					FontFamily = (string)FindResource("IconsFontFamily"),
					VerticalOptions = LayoutOptions.FillAndExpand,
					VerticalTextAlignment = TextAlignment.Center,
					Text = "\uE80A",
					TextColor = Color.Red
				};
				var iconTap = new TapGestureRecognizer();
				iconTap.Tapped += RemoveTokenLabel_Tapped;
				iconLabel.GestureRecognizers.Add(iconTap);

				iconContainer.Children.Add(iconLabel);
				content.Children.Add(iconContainer);
				border.Content = content;
				return border;
			});
		}

		/// <summary>
		/// Looks up a resource on the page first, then on the application
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			// A key on the page shadows the same key on the application, and this fallback uses
			// the indexer rather than TryGetValue.
			return Application.Current.Resources[key];
		}
		#endregion
    }
}
