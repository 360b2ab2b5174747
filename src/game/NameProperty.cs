/*
 * Pairs a format string with an index; GetName inserts the index, so "level{0}_medal" and 3 give
 * "level3_medal".
 */
namespace game
{
    public struct NameProperty
    {
        private string _name;
        private int _index;

        public NameProperty(string name, int index)
        {
            _name = name;
            _index = index;
        }

        public string GetName()
        {
            return string.Format(_name, _index);
        }
    }
}
