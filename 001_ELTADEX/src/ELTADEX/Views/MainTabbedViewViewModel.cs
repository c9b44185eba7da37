/*
 * A view model with no state or behaviour; its constructor is empty.
 */
namespace ELTADEX.Views
{
    public class MainTabbedViewViewModel
    {
        public MainTabbedViewViewModel()
        {

        }
    }
}
