using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MelteNo.HelpDesk.Models;
using MelteNo.HelpDesk.Requests;
using MelteNo.HelpDesk.Services;
using MelteNo.HelpDesk.Storage;
using Newtonsoft.Json;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpDeskListingPage : ContentPage
    {
        HelpDeskServices helpDeskServices = new HelpDeskServices();
        PagedCommand<FilteredSearch, HelpDeskData> helpDeskCommand;
        HelpDeskTicketTypes helpDeskTicketTypes;
        FilteredSearch search = new FilteredSearch();
        bool canLoadMore = true;
        bool loadingData = false;
        public string ViewWidth { get; set; }

        public HelpDeskListingPage()
        {
            this.SetAppTheme();
            InitializeComponent();
            this.helpDeskCommand = new PagedCommand<FilteredSearch, HelpDeskData>(this.LoadListing);
            this.BindingContext = this.helpDeskCommand;
            this.listView.RegisterGroupingTemplate(TicketsGroupType.Requested.ToString(), () =>
            {
                var expandLabel = new Label
                {
                    Text = "▸",
                    TextColor = Color.DarkGray,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center
                };
                var expandTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsExpanded"),
                    Value = "True"
                };
                expandTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "▾" });
                expandLabel.Triggers.Add(expandTrigger);
                Grid.SetColumn(expandLabel, 0);

                var keyLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 14,
                    TextColor = Color.FromHex("#5A8AC9"),
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                keyLabel.SetBinding(Label.TextProperty, "Key");
                Grid.SetColumn(keyLabel, 1);

                return new Grid()
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(9.5, GridUnitType.Star) }
                    },
                    Padding = 5,
                    BackgroundColor = Color.FromHex("#F5F5F5"),
                    Children =
                    {
                        expandLabel,
                        keyLabel
                    }
                };
            });
            this.listView.ItemSource = new ComplexListViewIncrementalDataSource(this.helpDeskCommand);
            this.listView.ItemLoadingTemplate = new DataTemplate(() =>
            {
                return new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0,20,0,20),
                    Children =
                        {
                            new Label { Text = TranslateExtension.Get("Searching"), FontSize = (double)Application.Current.Resources["defaulticonsize"],TextColor = Color.FromHex("#8e8e93")},
                            new RadBusyIndicator { StyleId = "busyIndicator", HeightRequest = 24, WidthRequest = 24, IsBusy = true, VerticalOptions = LayoutOptions.Start,
                            AnimationContentColor = Color.Accent,AnimationType = AnimationType.Animation5}
                        }
                };
            });
            this.filterPicker.DisplaySelector = item => this.GetFilterConditionName((FilterTypes)item);
            this.filterPicker.ItemsSource = new List<FilterTypes>() { FilterTypes.OpenTickets, FilterTypes.OnHoldTickets, FilterTypes.ClosedTickets, FilterTypes.AllTickets };
            this.filterPicker.SelectedIndex = (int)FilterTypes.OpenTickets;
            this.page.Opacity = 0;
        }

        ~HelpDeskListingPage()
        {
            try
            {
                this.DestroyResources();
                GC.SuppressFinalize(this);
                GC.Collect();
            }
            catch (Exception ex)
            {
                ex.LogExceptionToFile();
            }
        }

        void DestroyResources()
        {
            try
            {
                this.listView.ItemsLayout = null;
                this.listView.ItemTemplate = null;
                this.listView.GroupFooterTemplate = null;
                this.listView.HeaderFooterLoadMoreDataTemplate = null;
                this.listView.ItemLoadingTemplate = null;
                this.listView.HeaderTemplate = null;
            }
            catch (Exception ex)
            {
                ex.LogExceptionToFile();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Unsubscribe<TicketElement, Guid>(this, Constants.UpdateViews);
            MessagingCenter.Unsubscribe<TicketElement, bool>(this, Constants.IsTicketNavigated);
            MessagingCenter.Unsubscribe<NewHelpDeskTicketPage, bool>(this, Constants.IsTicketNavigated);
            MessagingCenter.Unsubscribe<NewHelpDeskFormPage, Guid>(this, Constants.PageNavigated);
            MessagingCenter.Subscribe<TicketElement, Guid>(this, Constants.UpdateViews, this.UpdateStatus);
            MessagingCenter.Subscribe<TicketElement, bool>(this, Constants.IsTicketNavigated, (sender, navigated) =>
            {
                this.isTicketNavigated = true;
            });
            MessagingCenter.Subscribe<NewHelpDeskTicketPage, bool>(this, Constants.IsTicketNavigated, (sender, navigated) =>
            {
                this.isTicketNavigated = true;
            });
            MessagingCenter.Subscribe<NewHelpDeskFormPage, Guid>(this, Constants.PageNavigated, (sender, itemId) =>
            {
                this.UpdateStatus(null, itemId);
            });
            if (this.page.Opacity != 1)
            {
                page.LayoutTo(new Rectangle(0, 0, this.Width, this.Height), 0);
                ViewWidth = Convert.ToString(this.Width);
                page.InputTransparent = false;
                page.FadeTo(1);
            }
        }
        bool isTicketNavigated = false;
        protected override void OnDisappearing()
        {
            try
            {
                if (!this.isTicketNavigated)
                {
                    HelpDeskStorage.HelpDeskItems.Clear();
                    if (this.helpDeskEmptyView != null)
                        this.helpDeskEmptyView.IsVisible = false;
                    this.helpDeskCommand.Command.Reset();
                    this.DoGridRefresh();
                }
                else
                {
                    this.isTicketNavigated = false;
                }
                MessagingCenter.Unsubscribe<TicketElement, Guid>(this, Constants.UpdateViews);
            }
            catch (Exception ex)
            {
                ex.LogExceptionToFile();
            }
            base.OnDisappearing();
        }

        public async Task LoadListing(FilteredSearch search)
        {
            HelpDeskData helpDeskData = new HelpDeskData();
            helpDeskData.HelpDesk = search.HelpDesk;
            if (this.canLoadMore)
            {
                try
                {
                    Response<HelpDeskResult> requestResult;
                    if (string.IsNullOrEmpty(search.SearchQuery))
                    {
                        requestResult = await this.GetLocalHelpDeskTicketsFromStorage(search.Query, false, search.PageSize);
                    }
                    else
                    {
                        requestResult = await this.GetLocalHelpDeskTicketsFromStorage(null, true, search.PageSize);
                    }

                    if (requestResult != null)
                    {
                        if (requestResult.StatusCode == StatusCode.Ok)
                        {
                            var result = requestResult.Data;
                            if (result != null && result.Data != null)
                            {
                                helpDeskData.StatusCode = requestResult.StatusCode;
                                helpDeskData.Records = new ObservableCollection<HelpDeskDetails>(result.Data);
                                helpDeskData.HasMoreData = result.HasMoreData;
                            }
                            else
                            {
                                helpDeskData.Records = null;
                            }
                            if (requestResult.Data != null && requestResult.Data.Data != null && requestResult.Data.Data.Count > 0)
                            {
                                var pagingData = (ObservableCollection<HelpDeskDetails>)this.helpDeskCommand.Data;                          
                                pagingData.AddRange(requestResult.Data.Data);
                                helpDeskData.Records = pagingData;
                                var filteredOptions = helpDeskData.Records.Where(s => !string.IsNullOrEmpty(s.Important)).ToList();

                                filteredOptions.ForEach(s =>
                                s.Details.ForEach(d =>
                               {
                                   if (d.Key == search.HelpDesk.FilterKey)
                                   {
                                       d.Key = string.Format("{0}: {1}", d.Key, s.Important);
                                   }
                               }));

                                this.helpDeskCommand.LoadData(helpDeskData);
                                this.helpDeskEmptyView.IsVisible = false;
                                helpDeskData.Records = null;
                            }
                            else
                            {
                                this.canLoadMore = false;
                                this.helpDeskCommand.LoadData(new HelpDeskData() { Records = null });
                            }
                        }
                        else if (requestResult.StatusCode == StatusCode.NoData)
                        {
                            var requestResultOffline = await this.GetLocalHelpDeskTicketsFromStorage(null, true, search.PageSize);
                            if (requestResultOffline != null && requestResultOffline.Data != null && requestResultOffline.Data.Data != null &&
                                requestResultOffline.Data.Data.Count > 0 && !String.IsNullOrEmpty(search.SearchQuery))
                            {
                                if (requestResultOffline.StatusCode == StatusCode.Ok && requestResultOffline.Data.Data != null)
                                {
                                    var result = requestResultOffline.Data;
                                    if (result != null && result.Data != null)
                                    {
                                        helpDeskData.StatusCode = requestResultOffline.StatusCode;
                                        helpDeskData.Records = new ObservableCollection<HelpDeskDetails>(result.Data);
                                        helpDeskData.HasMoreData = result.HasMoreData;
                                    }
                                    else
                                    {
                                        helpDeskData.Records = null;
                                    }

                                    var pagingData = (ObservableCollection<HelpDeskDetails>)this.helpDeskCommand.Data;
                                    pagingData.AddRange(requestResultOffline.Data.Data);
                                    helpDeskData.Records = pagingData;
                                    var filteredOptions = helpDeskData.Records.Where(s => !string.IsNullOrEmpty(s.Important)).ToList();

                                    filteredOptions.ForEach(s =>
                                    s.Details.ForEach(d =>
                                   {
                                       if (d.Key == search.HelpDesk.FilterKey)
                                       {
                                           d.Key = string.Format("{0}: {1}", d.Key, s.Important);
                                       }
                                   }));

                                    this.helpDeskCommand.LoadData(helpDeskData);
                                    this.helpDeskEmptyView.IsVisible = false;
                                    helpDeskData.Records = null;
                            }
                            }
                            else
                            {
                                if (this.helpDeskCommand.Data == null)
                                {
                                    this.helpDeskEmptyView.IsVisible = true;
                                }
                                this.canLoadMore = false;
                                this.helpDeskCommand.LoadData(new HelpDeskData() { StatusCode = requestResult.StatusCode, Records = null });
                            }
                        }
                        else
                        {
                            helpDeskData.StatusCode = requestResult.StatusCode;
                            helpDeskData.Message = requestResult.Message;
                            this.canLoadMore = false;
                            this.helpDeskCommand.LoadData(helpDeskData);
                        }
                    }
                    else
                    {
                        this.helpDeskCommand.LoadData(null);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogExceptionToFile();
                }
            }
        }

        async void UpdateStatus(TicketElement sender, Guid ItemId)
        {
            try
            {
                var attribute = HelpDeskStorage.HelpDeskItems.FirstOrDefault(s => s.ItemId == ItemId);
                if (attribute != null)
                {
                    attribute.Status = (int)TicketStatus.Pending;
                    attribute.Status = await helpDeskServices.UpdateTicketStatus(attribute.SourceInformation, attribute.SourceInformation.Id.ToString(), (int)TicketStatus.Pending);
                    if (attribute.SourceInformation is Event)
                    {
                        var revertType = await helpDeskTicketTypes.GetType(attribute);
                        if (revertType != null && revertType.ChangeFormEnabled && revertType.EventViewEntityAttributeId > 0)
                        {
                            bool isTaskCreated = await helpDeskTicketTypes.CreateTaskByEvent(attribute);
                            if (isTaskCreated)
                            {
                                attribute.Status = await helpDeskServices.UpdateTicketStatus(Convert.ToInt32(revertType.EventViewEntityAttributeId), attribute.SourceInformation.Id.ToString(), (int)TicketStatus.Pending);
                            }
                        }
                    }
                    await helpDeskServices.UpdateTicketActivity(attribute.SourceInformation, attribute.ItemId, (int)TicketStatus.Pending);
                    MessagingCenter.Send(this, Constants.ReloadActivity, attribute.ItemId);
                    this.DoGridRefresh();
                }
            }
            catch (Exception ex)
            {
                ex.LogExceptionToFile();
            }
        }

        public async Task<Response<HelpDeskResult>> GetLocalHelpDeskTicketsFromStorage(string query, bool isSearch, int fetchRecord)
        {
            try
            {
                if (isSearch)
                {
                    var listItems = await HelpDeskStorage.GetHelpDeskItemsFromStorage(null, fetchRecord, true);
                    listItems.Data = listItems.Data?.Where(s => s.Details.Any(p => p.Value != null && p.Value.ToLower().Contains(query?.ToLower())))?.ToList();
                    return listItems;
                }
                else
                {
                    var listItems = await HelpDeskStorage.GetHelpDeskItemsFromStorage(query, fetchRecord);
                    return listItems;
                }
            }
            catch (Exception ex)
            {
                ex.LogExceptionToFile();
            }
            return null;
        }

        private void OnChangeFilterOption(object sender, EventArgs e)
        {
            page.ScrollTo(0, 0, false);
            this.filterPicker.IsSelectionOpen = false;
            this.LoadorClearListViewByFilterData((FilterTypes)this.filterPicker.SelectedIndex);
        }

        public void LoadorClearListViewByFilterData(FilterTypes selectedIndex)
        {
            if (selectedIndex == FilterTypes.OpenTickets)
            {

            }
            else
                LoadWebServiceTickets();
        }

        private async void LoadWebServiceTickets()
        {
            try
            {
                this.searchEntry.Text = string.Empty;
                this.helpDeskCommand.Command.Reset();
                this.helpDeskEmptyView.IsVisible = false;
                HelpDeskStorage.HelpDeskItems.Clear();
                await helpDeskServices.GetTicketsByFilter(this.filterPicker.SelectedIndex);

                this.helpDeskCommand.LoadData(new HelpDeskData() { Records = null });

                this.canLoadMore = true;

                await Task.FromResult(this.helpDeskCommand.Command.Execute(new FilteredSearch()));
            }
            catch (Exception ex)
            {
                ex.LogExceptionToFile();
            }
        }

        async void OnHelpDeskItemTap(object sender, ItemTapEventArgs e)
        {
            try
            {
                var item = e.Item;

                if (item is HelpDeskDetails selectedItem)
                {
                    var helpDeskAttribute = helpDeskServices.SelectedFavoriteTicket(selectedItem);
                    if (helpDeskAttribute != null)
                    {
                        if (helpDeskAttribute.SourceInformation is Event && this.helpDeskTicketTypes != null)
                        {
                            var revertType = await helpDeskTicketTypes.GetType(helpDeskAttribute);

                            if (revertType != null && revertType.ChangeFormEnabled && revertType.TaskCompleteEntityFormId > 0)
                            {
                                HelpDeskStorage.HelpDeskAttribute = helpDeskAttribute;
                                MessagingCenter.Unsubscribe<NewHelpDeskFormPage, Guid>(this, Constants.PageNavigated);
                                MessagingCenter.Send(this, Constants.IsTicketNavigated, true);
                                await Application.Current.MainPage.Navigation.PushAsync(new NewHelpDeskFormPage(0, helpDeskAttribute.SourceInformation.Id, 0, false, false, null, string.Empty, helpDeskAttribute.ItemId, null, false, (int)revertType.TaskCompleteEntityFormId));
                            }
                            else if (revertType != null && revertType.AddonFormEnabled && revertType.TaskCompleteEntityFormId > 0
                              && helpDeskTicketTypes.CheckCondition(helpDeskAttribute))
                            {
                                HelpDeskStorage.HelpDeskAttribute = helpDeskAttribute;
                                MessagingCenter.Unsubscribe<NewHelpDeskFormPage, Guid>(this, Constants.PageNavigated);
                                MessagingCenter.Send(this, Constants.IsTicketNavigated, true);
                                await Application.Current.MainPage.Navigation.PushAsync(new NewHelpDeskFormPage(0, helpDeskAttribute.SourceInformation.Id, 0, false, false, null, string.Empty, helpDeskAttribute.ItemId, null, false, (int)revertType.TaskCompleteEntityFormId));
                            }
                            else
                            {
                                HelpDeskStorage.HelpDeskAttribute = helpDeskAttribute;
                                MessagingCenter.Unsubscribe<NewHelpDeskTicketPage, bool>(this, Constants.IsTicketNavigated);
                                await Application.Current.MainPage.Navigation.PushAsync(new NewHelpDeskTicketPage(item: helpDeskAttribute));
                                MessagingCenter.Send(this, Constants.IsTicketNavigated, true);
                            }
                        }
                        else
                        {
                            HelpDeskStorage.HelpDeskAttribute = helpDeskAttribute;
                            MessagingCenter.Unsubscribe<NewHelpDeskTicketPage, bool>(this, Constants.IsTicketNavigated);
                            await Application.Current.MainPage.Navigation.PushAsync(new NewHelpDeskTicketPage(item: helpDeskAttribute));
                            MessagingCenter.Send(this, Constants.IsTicketNavigated, true);
                        }
                    }
                    else
                    {
                        MessagingCenter.Send(this, Constants.RepeaterFromHelpDesk, true);
                        MessagingCenter.Send(this, Constants.AlertPromptPage, this.GetType().Name + "_item.NotFound.msg");
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogExceptionToFile();
            }
        }


        int currentPageSize = 0;
        private async void OnItemAppearing(object sender, EventArgs e)
        {
            if (!this.loadingData)
            {
                this.loadingData = true;
                currentPageSize += 30;
                if (string.IsNullOrWhiteSpace(this.searchEntry.Text?.Trim()))
                {
                    search.PageSize = currentPageSize;
                    await Task.FromResult(this.helpDeskCommand.Command.Execute(this.search));
                }
                else
                {
                    await Task.FromResult(SearchData());
                }
                this.loadingData = false;
            }
        }

        void OnItemDisappearing(object sender, EventArgs e)
        {

        }

        private async void OnSearchBarExpanded(object sender, EventArgs e)
        {
            this.expandableSearchView.IsExpanded = !this.expandableSearchView.IsExpanded;
            if (!this.expandableSearchView.IsExpanded)
            {
                this.searchEntry.Text = string.Empty;
                this.openFlyout.IsEnabled = true;

                await Task.FromResult(this.helpDeskCommand.Command.Execute(this.search));
            }
        }

        private async void OnSearchButtonClicked(object sender, EventArgs e)
        {
            this.search.PageSize = 5000;
            if (!string.IsNullOrWhiteSpace(this.searchEntry.Text?.Trim()))
            {
                openFlyout.IsEnabled = false;
                await Task.FromResult(SearchData());
                helpDeskCommand.Command.CanLoadMore = false;
            }
        }

        public async Task SearchData()
        {
            try
            {
                HelpDeskData helpDeskData = new HelpDeskData();
                Response<HelpDeskResult> requestResult;
                switch (this.filterPicker.SelectedIndex)
                {
                    case (int)FilterTypes.AllTickets:
                        requestResult = await this.GetLocalHelpDeskTicketsFromStorage(null, true, 30);
                        break;
                    default:
                        requestResult = await this.GetLocalHelpDeskTicketsFromStorage("isclose:false", true, 30);
                        break;
                }
                if (requestResult != null && requestResult.Data != null)
                {
                    if (requestResult.StatusCode == StatusCode.Ok)
                    {
                        var result = requestResult.Data;
                        if (result != null && result.Data != null)
                        {
                            helpDeskData.HasMoreData = result.HasMoreData;
                            helpDeskData.StatusCode = requestResult.StatusCode;
                            helpDeskData.Records = new ObservableCollection<HelpDeskDetails>(result.Data);
                            helpDeskData.Records = new ObservableCollection<HelpDeskDetails>(helpDeskData.Records.Where(s => s.Details.Any(p => p.Value != null && p.Value.IndexOf(this.searchEntry.Text.Trim(), StringComparison.InvariantCultureIgnoreCase) >= 0)).ToList());
                            helpDeskData.Records.ForEach(s => s.Important = null);

                            if (requestResult.Data != null && requestResult.Data.Data != null && requestResult.Data.Data.Count > 0)
                            {
                                this.canLoadMore = false;
                            }
                            else
                            {
                                ObservableCollection<HelpDeskDetails> helpdeskItems = new ObservableCollection<HelpDeskDetails>(HelpDeskStorage.HelpDeskItems);
                                helpDeskData.Records = new ObservableCollection<HelpDeskDetails>(helpdeskItems.Where(s => s.Details.Any(p => p.Value != null && p.Value.IndexOf(this.searchEntry.Text.Trim(), StringComparison.InvariantCultureIgnoreCase) >= 0)).ToList());
                                helpDeskData.Records.ForEach(s => s.Important = null);
                            }
                        }

                        if (helpDeskData.Records?.Count <= 0)
                        {
                            this.helpDeskEmptyView.IsVisible = true;
                        }

                        this.helpDeskCommand.LoadData(helpDeskData);
                        helpDeskData.Records = null;
                    }
                    else
                    {
                        helpDeskData.StatusCode = requestResult.StatusCode;
                        this.canLoadMore = false;
                        this.helpDeskCommand.LoadData(helpDeskData);
                    }
                }
                else
                {
                    this.helpDeskCommand.LoadData(null);
                }
            }
            catch (Exception ex)
            {
                ex.LogExceptionToFile();
            }
        }

        string GetFilterConditionName(FilterTypes value)
        {
            switch (value)
            {
                case FilterTypes.OnHoldTickets:
                    return TranslateExtension.Get("LBL_OnHold");
                case FilterTypes.ClosedTickets:
                    return TranslateExtension.Get("LBL_Closed");
                case FilterTypes.AllTickets:
                    return TranslateExtension.Get("LBL_All");
                default:
                    return TranslateExtension.Get("LBL_Open");
            }
        }

        async void OnCreateNewTicketClicked(object sender, EventArgs args)
        {
            try
            {
                HelpDeskStorage.IsLoading = true;
                var result = HelpDeskStorage.Types.Where(s => s.DisplayType == AttributeDisplayType.ShowAsCreateOptionForm.ToString())?.ToList();
                if (result?.Count == 1)
                {
                    MessagingCenter.Unsubscribe<NewHelpDeskFormPage, Guid>(this, Constants.PageNavigated);
                    await Application.Current.MainPage.Navigation.PushAsync(new NewHelpDeskFormPage(0, 0, result[0].FormId, false));
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new NewHelpDeskTypesPage(this.helpDeskTicketTypes));
                }
                HelpDeskStorage.IsLoading = false;
            }
            catch (Exception ex)
            {
                ex.LogExceptionToFile();
            }
        }
    }
}
