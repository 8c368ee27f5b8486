/*
 * Exposes a save command that the creator supplies, so the editor view can bind to it.
 */
using Xamarin.Forms;

namespace BelvoLix.ViewModels
{
    public class PersonDataEditorViewModel: BaseViewModel
    {
        public PersonDataEditorViewModel(Command saveDataCommand)
        {
            SaveDataCommand = saveDataCommand;
        }
        public Command SaveDataCommand { get;  set; }
    }
}
