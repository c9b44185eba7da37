// The resource ids of Resources/ as the Android build gives them (layout type 0x7f03, in file order).
namespace ELTADEX.Droid
{
	public partial class Resource
	{
		public partial class Layout
		{
			public const int Tabbar = 0x7f030000;
			public const int Toolbar = 0x7f030001;
		}
	}
}
