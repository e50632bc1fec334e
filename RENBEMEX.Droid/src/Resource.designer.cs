#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("RENBEMEX.Droid.Resource", IsApplication=true)]

namespace RENBEMEX.Droid
{
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource
	{
		
		public partial class Styleable
		{
			
			private Styleable()
			{
			}
		}
		
		public partial class Transition
		{
			
			// aapt resource value: 0x7f130000
			public const int navigation_transition = 2131951616;
			
			static Transition()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Transition()
			{
			}
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 0x7f140000
			public const int file_paths = 2132017152;
			
			// aapt resource value: 0x7f140001
			public const int image_share_filepaths = 2132017153;
			
			// aapt resource value: 0x7f140002
			public const int my_backup_rules = 2132017154;
			
			// aapt resource value: 0x7f140003
			public const int standalone_badge = 2132017155;
			
			// aapt resource value: 0x7f140004
			public const int standalone_badge_gravity_bottom_end = 2132017156;
			
			// aapt resource value: 0x7f140005
			public const int standalone_badge_gravity_bottom_start = 2132017157;
			
			// aapt resource value: 0x7f140006
			public const int standalone_badge_gravity_top_start = 2132017158;
			
			// aapt resource value: 0x7f140007
			public const int standalone_badge_offset = 2132017159;
			
			// aapt resource value: 0x7f140008
			public const int xamarin_essentials_fileprovider_file_paths = 2132017160;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
