/*
 * A Label subclass that adds no members and only gives the label a type of its own.
 */
using Xamarin.Forms;

namespace BelvoLix.Controls
{
    public class FerrisLabel : Label
    {
    }
}
