using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// プラグインのアセンブリ情報。Rhino はアセンブリの Guid をプラグイン ID として使う（変更しないこと）
[assembly: Guid("823fbf41-7233-4017-83aa-ca542261709a")]
[assembly: ComVisible(false)]
[assembly: AssemblyTitle("IxneRa")]
[assembly: AssemblyDescription("ALBENO MotionPath: CAM plug-in for Rhino")]
[assembly: AssemblyCompany("ZENTEVIA")]
[assembly: AssemblyProduct("ALBENO MotionPath")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: AssemblyInformationalVersion("1.0.0")]
[assembly: InternalsVisibleTo("IxneRa.Tests")]   // テストはプラグインの内部状態（CamProperty など）を読む
