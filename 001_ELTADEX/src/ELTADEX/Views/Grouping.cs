/*
 * A reactive list that also holds a Key set once at construction.
 */
using ReactiveUI.Legacy;

namespace ELTADEX.Views
{
    public class Grouping<TK, T> : ReactiveList<T>
    {
        public Grouping(TK key)
        {
            Key = key;
        }

        public TK Key { get; private set; }
    }
}
