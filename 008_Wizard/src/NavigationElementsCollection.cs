/*
 * Groups the four wizard buttons, Back, Next, Finish and Cancel, each a NavigationElement built
 * once per collection; only this assembly can create one.
 */
namespace Wizard
{
    public class NavigationElementsCollection
    {
        public NavigationElement Back { get; } = new NavigationElement("Back");
        public NavigationElement Next { get; } = new NavigationElement("Next");
        public NavigationElement Finish { get; } = new NavigationElement("Finish");
        public NavigationElement Cancel { get; } = new NavigationElement("Cancel");

        internal NavigationElementsCollection()
        {
        }
    }
}
