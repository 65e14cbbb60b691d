/*
 * Immutable pair of a numeric id, used to dispatch the choice, and the label shown in chooser
 * popups.
 */
namespace Resto.Front.Api.LorraNix
{
    internal class NormeRoButtonMenu
    {
        private readonly int id;
        private readonly string name;

        public int Id => this.id;
        public string Name => this.name;

        public NormeRoButtonMenu(int _id, string _name)
        {
            this.id = _id;
            this.name = _name;
        }
    }
}
