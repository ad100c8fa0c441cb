/*
 * Builds the row template for a Telerik list view in which each row shows a notification
 * description beside a switch. Both controls bind to the row's item, and user changes reach the
 * page only through its Switch_Toggled handler.
 */
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace MelteNo.HelpDesk
{
	public partial class HelpDeskListingPage
    {
        DataTemplate LoadNotificationPreferenceTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own
            // controls and its own Toggled subscription.
            return new DataTemplate(() =>
            {
                // Star widths split the row 8 to 2: on a 400-unit row the description column gets
                // 320 and the switch column 80.
                ColumnDefinition colDefinition1 = new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("8*") };
                ColumnDefinition colDefinition2 = new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*") };

                RadBorder borderview = new RadBorder()
                {
                    BackgroundColor = Color.White,
                    BorderColor = Color.LightGray,
                    BorderThickness = new Thickness(0, 0, 0, 1),
                };

                Grid internalContainer = new Grid()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 2, 0, 2),
                };
                internalContainer.ColumnDefinitions.Add(colDefinition1);
                internalContainer.ColumnDefinitions.Add(colDefinition2);

                Label lblNotificationDescription = new Label
                {
                    FontSize = 15,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    Margin = new Thickness(15, 0, 0, 0)
                };
                // With a two-line limit and tail truncation, a long description ends in an
                // ellipsis and keeps row heights bounded.
                lblNotificationDescription.SetBinding(Label.TextProperty, "NotificationDescription");
                internalContainer.Children.Add(lblNotificationDescription);

                Switch switchNotification = new Switch
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                switchNotification.SetBinding(Switch.IsEnabledProperty, new Binding
                {
                    //Binds to the underlying business object
                    Mode = BindingMode.OneWay,
                    Path = "IsModifyAllowed",
                });
                // This binding is OneWay, so toggling the switch does not write back to
                // IsNotificationEnabled. Setting IsToggled through the binding also raises
                // Toggled, so the handler runs when a row's value loads as well as on user taps.
                switchNotification.SetBinding(Switch.IsToggledProperty, new Binding
                {
                    //Binds to the underlying business object
                    Mode = BindingMode.OneWay,
                    Path = "IsNotificationEnabled",
                });
                Grid.SetColumn(switchNotification, 1);
                switchNotification.Toggled += Switch_Toggled;
                internalContainer.Children.Add(switchNotification);

                borderview.Content = internalContainer;
                return new ListViewTemplateCell { View = borderview };
            });
        }
    }
}
