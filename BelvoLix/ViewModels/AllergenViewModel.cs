/*
 * Supplies an allergen page with a title, a subtitle, the menu items of one category and a fixed
 * legend of allergen letters. AllergenInfo is an immutable triple of code, name and description
 * used for that legend.
 */
using System.Collections.Generic;
using BelvoLix.Infrastructure;

namespace BelvoLix.ViewModels
{
    public class AllergenViewModel : BaseViewModel
    {
        public AllergenViewModel(MenuCategory category)
        {
            // Falls back to a fixed title when the category, its Category object or its name is
            // null.
            Title = category?.Category?.name ?? "Allergene";
            SubTitle = "Allergeninformationen gemäß Allergeninformationsverordnung";
            // The category itself serves as the item list; a null category yields an empty list
            // rather than null.
            Items = category ?? new List<MenuItem>();
        }

        public string SubTitle { get; }
        public List<MenuItem> Items { get; }

        /// <summary>
        /// Fourteen entries, rebuilt for each view model instance. The letters skip I, J, K and Q,
        /// so a code does not match its position in the list.
        /// </summary>
        public List<AllergenInfo> Infos { get; } = new List<AllergenInfo>
        {
            new AllergenInfo("A", "Gluten", "Glutenhaltiges Getreide"),
            new AllergenInfo("B", "Krebstiere", "Krebstiere und daraus gewonnene Erzeugnisse"),
            new AllergenInfo("C", "Ei", "Eier und daraus gewonnene Erzeugnisse"),
            new AllergenInfo("D", "Fisch", "Fisch und daraus gewonnene Erzeugnisse"),
            new AllergenInfo("E", "Erdnuss", "Erdnüsse und daraus gewonnene Erzeugnisse"),
            new AllergenInfo("F", "Soja", "Sojabohnen und daraus gewonnene Erzeugnisse"),
            new AllergenInfo("G", "Milch", "Milch und daraus gewonnene Erzeugnisse (inkl. Laktose)"),
            new AllergenInfo("H", "Schalenfrüchte", "Mandeln, Haselnüsse, Walnüsse und andere Nüsse"),
            new AllergenInfo("L", "Sellerie", "Sellerie und daraus gewonnene Erzeugnisse"),
            new AllergenInfo("M", "Senf", "Senf und daraus gewonnene Erzeugnisse"),
            new AllergenInfo("N", "Sesam", "Sesamsamen und daraus gewonnene Erzeugnisse"),
            new AllergenInfo("O", "Sulfite", "Schwefeldioxid und Sulfite"),
            new AllergenInfo("P", "Lupinen", "Lupinen und daraus gewonnene Erzeugnisse"),
            new AllergenInfo("R", "Weichtiere", "Weichtiere und daraus gewonnene Erzeugnisse")
        };
    }

    public class AllergenInfo
    {
        public AllergenInfo(string code, string name, string info)
        {
            Code = code;
            Name = name;
            Info = info;
        }

        public string Code { get; }
        public string Name { get; }
        public string Info { get; }
    }
}
