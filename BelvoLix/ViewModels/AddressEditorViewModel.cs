/*
 * Holds a save command supplied by the caller and the postal codes offered for delivery.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoLix.Services;
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class AddressEditorViewModel : BaseViewModel
    {
        public AddressEditorViewModel(Command saveDataCommand)
        {
            SaveDataCommand = saveDataCommand;
            // Only enabled areas with a non-blank code count, and Distinct collapses two areas
            // that share a code into a single entry.
            PostalCodes = DependencyService.Get<IDataService>().GetDeliveryAreas(x => x.IsEnabled && !string.IsNullOrWhiteSpace(x.PostalCode)).Select(x => x.PostalCode).Distinct().ToList();
        }

        public Command SaveDataCommand { get; set; }
        public List<string> PostalCodes { get; }
    }
}
