/*
 * An Editor subclass that adds no members and only gives the editor a type of its own.
 */
using Xamarin.Forms;

namespace BelvoLix.Controls
{
    public class BorderlessEditor : Editor
    {
    }
}
