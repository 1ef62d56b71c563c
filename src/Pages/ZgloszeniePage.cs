/*
 * Builds a ticket-entry form entirely in code and links it to a ZgloszenieViewModel. The view
 * model supplies the picker's choices and is the binding context for the text fields and the
 * switch. The constructor creates each control, binds it to a view model property and stacks it
 * under its label inside a scrolling layout. Each time the page appears, OnAppearing blanks five
 * text inputs and asks the view model to refresh its location. Tapping the submit button runs
 * Validate, which checks those same five inputs and raises an alert if any is empty.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using CyreTo.MobileApp.mEBOK.ViewModels;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Pages
{
    public class ZgloszeniePage : ContentPage
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and also set as BindingContext, so the bindings below
        /// and the direct call in OnAppearing reach the same instance.
        /// </summary>
        ZgloszenieViewModel _viewModel;
        readonly Picker _rodzaj;
        readonly Entry _firstName;
        readonly Entry _lastName;
        readonly Editor _address;
        readonly Entry _phone;
        readonly Editor _description;
        readonly Switch _passLocation;
        readonly Entry _location;

        readonly ActivityIndicator _activityIndicator;
        #endregion

        #region Constructors

        public ZgloszeniePage()
        {
            Title = "Dodaj zgłoszenie";

            // The view model receives this page's Navigation object, tying it to this page's
            // navigation stack.
            _viewModel = new ZgloszenieViewModel(Navigation);
            BindingContext = _viewModel;

            var layout = new StackLayout
            {
                Padding = 20,
                BackgroundColor = Color.FromHex("000066")
            };


            layout.Children.Add(new Label
            {
                Text = "Rodzaj zgłoszenia"
            });

            _rodzaj = new Picker
            {
                VerticalOptions = LayoutOptions.Start
            };
            // Choices are copied from ZgloszeniaTypes once, here; Items is not bound, so later
            // changes to that collection do not reach the picker.
            _rodzaj.Items.Clear();
            foreach (var zgloszeniaType in _viewModel.ZgloszeniaTypes)
            {
                _rodzaj.Items.Add(zgloszeniaType);
            }
            layout.Children.Add(_rodzaj);


            layout.Children.Add(new Label
            {
                Text = "Imię"
            });

            _firstName = new Entry
            {
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };

            // Entry.Text binds two-way by default, so typing updates FirstName and setting the
            // property updates the field; the other Text bindings below work the same way.
            _firstName.SetBinding<ZgloszenieViewModel> (Entry.TextProperty, vm => vm.FirstName);

            layout.Children.Add(_firstName);

            layout.Children.Add(new Label
            {
                Text = "Nazwisko"
            });

            _lastName = new Entry
            {
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };

            _lastName.SetBinding<ZgloszenieViewModel> (Entry.TextProperty, vm => vm.LastName);

            layout.Children.Add(_lastName);

            layout.Children.Add(new Label
            {
                Text = "Adres"
            });

            _address = new Editor
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White
            };

            _address.SetBinding<ZgloszenieViewModel> (Editor.TextProperty, vm => vm.Address);

            layout.Children.Add(_address);

            layout.Children.Add(new Label
            {
                Text = "Telefon"
            });

            _phone = new Entry
            {
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };

            _phone.SetBinding<ZgloszenieViewModel> (Entry.TextProperty, vm => vm.Phone);

            layout.Children.Add(_phone);

            layout.Children.Add(new Label
            {
                Text = "Opis zgłoszenia"
            });

            _description = new Editor
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                HeightRequest = 50
            };

            _description.SetBinding<ZgloszenieViewModel> (Editor.TextProperty, vm => vm.Description);

            layout.Children.Add(_description);

            
            layout.Children.Add(new Label
            {
                Text = "Lokalizacja"
            });

            _location = new Entry
            {
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };

            // Location is bound like the other fields, but Validate does not check it and
            // OnAppearing does not clear it.
            _location.SetBinding<ZgloszenieViewModel> (Entry.TextProperty, vm => vm.Location);

            layout.Children.Add(_location);

            layout.Children.Add(new Label
            {
                Text = "Zapisz lokalizację"
            });

            _passLocation = new Switch
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsToggled = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // BindingContext is already set, so this binding applies PassLocation's value at once
            // and replaces the false given in the initializer.
            _passLocation.SetBinding<ZgloszenieViewModel> (Switch.IsToggledProperty, vm => vm.PassLocation);

            layout.Children.Add(_passLocation);

            var submitButton = new Button
            {
                Text = "Zatwierdź",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            submitButton.Clicked += OnButtonSubmitClicked;
            layout.Children.Add(submitButton);
            

            // The indicator spins from creation but starts hidden, so showing progress only
            // requires setting IsVisible to true.
            _activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            _activityIndicator.IsVisible = false;
            layout.Children.Add(_activityIndicator);
            // The ScrollView lets the form scroll when its fields are taller than the screen.
            var content = new ScrollView
            {
                Content = layout
            };
            Content = content;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns false after showing an alert if first name, last name, address, phone or
        /// description is null or empty; whitespace-only text passes. For example, with only the
        /// first name filled in, the alert appears and the result is false.
        /// </summary>
        async Task<bool> Validate()
        {
            if (string.IsNullOrEmpty(_firstName.Text) || string.IsNullOrEmpty(_lastName.Text) || string.IsNullOrEmpty(_address.Text) || string.IsNullOrEmpty(_phone.Text) || string.IsNullOrEmpty(_description.Text))
            {
                await DisplayAlert("Błąd", "Nie uzupełniono wszystkich pól", "OK");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Declared async void because event handlers must return void; awaiting lets the handler
        /// continue only after the alert is dismissed.
        /// </summary>
        async void OnButtonSubmitClicked(object sender, EventArgs e)
        {
            await Validate();
        }

        protected override void OnAppearing()
        {
            // Through the two-way bindings, blanking these fields also clears the bound view model
            // properties, so the form starts empty each time the page is shown.
            _firstName.Text = string.Empty;
            _lastName.Text = string.Empty;
            _address.Text = string.Empty;
            _phone.Text = string.Empty;
            _description.Text = string.Empty;

            // The view model updates location itself here, rather than the page clearing the
            // location field.
            _viewModel.RefreshLocation();

            base.OnAppearing();
        }

        #endregion
    }
}
