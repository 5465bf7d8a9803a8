/*
 * Fills a carousel on the home page and shows or hides the account buttons depending on login
 * state. On appearance, if the static updateNext flag is set, logged-in users get news items
 * fetched through ApiService and mapped into CarouselItem objects, while anonymous users get the
 * fixed six-item default list. The two button handlers send the user to the login or registration
 * route.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;

using evdeVo.Services;
using CommunityToolkit.Maui.Views;

namespace evdeVo
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Taken from App._apiService in the constructor; if it is null, a logged-in user's
        /// carousel is left as it was.
        /// </summary>
        public ApiService? apiService;

        /// <summary>
        /// Display model bound by the carousel; the constructor starts all three strings empty
        /// rather than null.
        /// </summary>
        public class CarouselItem
        {
            public CarouselItem()
            {
                Name = "";
                Details = "";
                ImageUrl = "";
            }
            public string Name { get; set; }
            public string Details { get; set; }
            public string ImageUrl { get; set; }
        }

        // Default list
        List<CarouselItem> defaultCarousel = new List<CarouselItem>()
        {
            new CarouselItem() { Name = "Compras por Internet", Details = "Compra en las mejores tiendas del mundo, y si no tienes tarjeta de crédito, nosotros compramos por ti.", ImageUrl = "https://www.courier.example/wp-content/themes/kutis/assets/jpg/main_block/PantallaCompras.jpg" },
            new CarouselItem() { Name = "Pickup", Details = "Recogemos tus paquetes en cualquier parte del mundo.", ImageUrl = "https://www.courier.example/wp-content/themes/kutis/assets/jpg/main_block/PantallaPickup.jpg" },
            new CarouselItem() { Name = "Contenedor", Details = "Carga Comercial y Contenedores.", ImageUrl = "https://www.courier.example/wp-content/themes/kutis/assets/jpg/main_block/PantallaContenedor.jpg" },
            new CarouselItem() { Name = "Prealerta", Details = "Ahorra tiempo y dinero pre-alertando tus compras por Internet.", ImageUrl = "https://www.courier.example/wp-content/themes/kutis/assets/jpg/main_block/PantallaPrealerta.jpg" },
            new CarouselItem() { Name = "Devoluciones", Details = "Si compras por Internet y no te gustó, o no te quedó, te lo regresamos 100% gratis.", ImageUrl = "https://www.courier.example/wp-content/themes/kutis/assets/jpg/main_block/PantallaDevoluciones.jpg" },
            new CarouselItem() { Name = "Delivery", Details = "Tenemos Servicio de Delivery, recibe tus paquetes en tu dirección.", ImageUrl = "https://www.courier.example/wp-content/themes/kutis/assets/jpg/main_block/PantallaDelivery.jpg" },

        };

        /// <summary>
        /// Static, so it is shared by every MainPage instance: the carousel reloads only while it
        /// is true.
        /// </summary>
        public static bool updateNext = true;

        public MainPage()
        {
            InitializeComponent();
            apiService = App._apiService;
        }

        protected async override void OnAppearing()
        {
            _accountLayout.IsVisible = !AuthService.isUserLogged;  // Ocultar registrar y login si está logeado
            if (updateNext)
            {
                // Cleared before the await, so another OnAppearing that runs while news is loading
                // skips the reload instead of starting a second fetch.
                updateNext = false;
                if (AuthService.isUserLogged)
                {
                    // Update Novedades
                    if (apiService != null)
                    {
                        // The hreflang value of the logged-in user's ID is the code sent to
                        // GetNovedades.
                        string code = AuthService.GetUserID().hreflang;
                        List<KonNovedad> Novedades = await apiService.GetNovedades(code);

                        List<CarouselItem> NovedadesList = new List<CarouselItem>();

                        // Each novedad becomes one item: titulo goes to Name, detalle to Details
                        // and src to ImageUrl.
                        foreach (KonNovedad novedad in Novedades) {
                            NovedadesList.Add(new CarouselItem() { Name = novedad.titulo, Details = novedad.detalle, ImageUrl = novedad.src });
                        }

                        // The whole ItemsSource is replaced with the new list.
                        carouselView.ItemsSource = NovedadesList;
                    }
                }
                else
                {
                    carouselView.ItemsSource = defaultCarousel;
                }
            }
            

            base.OnAppearing();
        }

        public async void LoginButton_Clicked(object sender, EventArgs e)
        {
           // The "//" prefix makes this an absolute Shell route, which replaces the current
           // navigation stack.
           await Shell.Current.GoToAsync("//LoginPage");
        }
        public async void RegisterButton_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//RegisterPage");
        }
    }
}
