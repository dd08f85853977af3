using System.Xaml;
using System.Windows;

namespace UILanguage;
/// <summary>
/// Logica di interazione per App.xaml
/// </summary>
public class App : Application {

	public void InitializeComponent() {
		this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
	}

	[System.STAThreadAttribute]
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
	public static void Main() {
		App app = new();
		app.InitializeComponent();
		app.Run();
	}
}
