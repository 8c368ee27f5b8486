/*
 * Click handlers on the order completion page that navigate to editors. The address button opens
 * AddressEditorPage for a delivery cart and PersonDataEditorPage otherwise, and the payment type
 * selector opens modally.
 */
using System;
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class OrderCompletorPage
    {
        private async void EditAddress_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(Infrastructure.CurrentState.Cart.IsDelivery ? (Page)new AddressEditorPage() : new PersonDataEditorPage());
        }

        private async void PaymentType_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushModalAsync(new PaymentTypeSelectorPage());
        }
    }
}
