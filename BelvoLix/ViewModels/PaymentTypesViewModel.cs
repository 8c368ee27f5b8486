/*
 * Loads the payment types from the registered IDataService when the view model is built, and gives
 * each PaymentType its own selection command. Running that command stores the type's Name as the
 * cart's selected payment type in the shared CurrentState, tries a long-press haptic, and then
 * closes the modal page.
 */
using BelvoLix.Infrastructure;
using BelvoLix.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class PaymentTypesViewModel : BaseViewModel
    {
        /// <summary>
        /// Needs an IDataService implementation registered with DependencyService before
        /// construction.
        /// </summary>
        public PaymentTypesViewModel()
        {

            var service = DependencyService.Get<IDataService>();
            PaymentTypes = service.GetPaymentTypes();
        }

        public List<PaymentType> PaymentTypes { get; set; }

    }

    public class PaymentType
    {
        public Command SelectPaymentTypeCommand { get; set; }




        public PaymentType()
        {
            SelectPaymentTypeCommand = new Command(OnSelectPaymentTypeCommand);
        }



        public async void OnSelectPaymentTypeCommand()
        {
            CurrentState.Cart.SelectedPaymentType = Name;
            {
                // Any exception from haptic feedback is caught and discarded, so the selection and
                // the modal pop still happen.
                try
                {
                    Xamarin.Essentials.HapticFeedback.Perform(Xamarin.Essentials.HapticFeedbackType.LongPress);
                }
                catch
                {

                }
            }
            await Shell.Current.Navigation.PopModalAsync();
        }

        public string Name { get; set; }
        public string Info { get; set; }
        public string Image { get; set; }

    }
}
