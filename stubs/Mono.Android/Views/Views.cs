// Stand-in for the Android.Views types that 004_generated names (Mono.Android, not served here).
// 004's Views mixins name these types only, none of their events.
namespace Android.Views
{
    public class View { }
    public class ViewGroup : View { }
    public class ViewStub : View { }
    public class TextureView : View { }
    public class ActionProvider { }
    public class GestureDetector { }
    public class ViewTreeObserver { }
    public class Window { }
}
