/*
 * Lets the user pick an interface language and saves the choice to config.ini in the user's
 * application data folder. The constructor builds the choice list: a "use system language" entry
 * with an empty code, then one entry per listed code. It then reads the stored forced language,
 * reduces it to a listed code or the empty code, and selects the matching item before the window's
 * components load. The OK handler writes the chosen code to two keys and closes only if both
 * writes succeed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace UILanguage;

public partial class MainWindow : Window {
	static string SettingsPath;
	public MainWindow() {
		SettingsPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Talsatec Software\TalsatecRead\6\");
		LanguageList.Add(new LanguageItem("", DefaultValue));
		// languageCodes and languageNames are paired by index, so both arrays must keep the same
		// length and order.
		for (int i = 0; i < languageCodes.Length; i++) {
			LanguageList.Add(new LanguageItem(languageCodes[i], languageNames[i]));
		}
		var selected = Talsatec.IniFiles.GetIniValue(IniSection, ForcedLanguageKey, System.IO.Path.Combine(SettingsPath, ConfigIniFile), "").ToLowerInvariant();
		// An unlisted regional code falls back to its first two letters. For example, "EN-NZ"
		// becomes "en-nz", then "en"; "en" is not listed either, so the next check turns it into
		// the empty code.
		if (!string.IsNullOrWhiteSpace(selected) && !languageCodes.Contains(selected) && selected.Length > 2) {
			selected = selected.Substring(0, 2);
		}
		if (!languageCodes.Contains(selected)) {
			selected = "";
		}

		// The code here is always the empty code or a listed one, so Single finds exactly one
		// item.
		SelectedValue = new Observable<LanguageItem>(LanguageList.Single(x => x.Code == selected));
		InitializeComponent();
	}

	public static ObservableCollection<LanguageItem> LanguageList { get; set; } = new();

	string[] languageCodes = new[] { "ar", "ca", "cz", "cy", "da", "de", "de-at", "en-gb", "en-us", "en-ca", "en-au", "es-es", "es-ar", "es-mx", "eu", "fi", "fr", "fr-ca", "it", "ko", "nl", "no", "pl", "pt", "pt-br", "sv" };
	string[] languageNames = new[] { "Arabic", "Catalan", "Czech", "Welsh", "Danish", "German", "German (Austria)", "English (UK)", "English (US)", "English (Canada)", "English (Australia)", "Spanish (Spain)", "Spanish (Argentina)", "Spanish (Mexico)", "Basque", "Finnish", "French", "French (Canada)", "Italian", "Korean", "Dutch", "Norwegian", "Polish", "Portuguese", "Portuguese (Brazil)", "Swedish" };

	private static string ConfigIniFile = "config.ini";
	private static string IniSection = "I18N";
	private static string ForcedLanguageKey = "ForcedLanguage";
	private static string LanguageKey = "Language1";
	private static string DefaultValue = "Use system language";
	private void OKButton_Click(object sender, RoutedEventArgs e) {

		try {
			// The empty code is written as an empty value, which stands for the system language.
			Talsatec.IniFiles.SetIniValue(IniSection, ForcedLanguageKey, Path.Combine(SettingsPath, ConfigIniFile), SelectedValue.Value.Code);
			Talsatec.IniFiles.SetIniValue(IniSection, LanguageKey, Path.Combine(SettingsPath, ConfigIniFile), SelectedValue.Value.Code);
		} catch (Exception exception) {
			// The choice was not fully saved, so the window stays open instead of closing as if it were.
			MessageBox.Show(this, exception.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
			return;
		}

		Close();
	}

	public static Observable<LanguageItem> SelectedValue { get; set; }
}
public class LanguageItem {

	private readonly string name;

	public LanguageItem(string code, string name) {
		Code = code;
		this.name = name;
	}

	public string Code { get; }

	public override string ToString() => name;
}
public class Observable<T> : INotifyPropertyChanged {

	private T value;

	public Observable() { }

	public Observable(T value) => this.value = value;

	public T Value {
		get => value; set {
			this.value = value;
			OnPropertyChanged("Value");
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// The event always reports the property name "Value", whatever name is passed in.
	/// </summary>
	void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new(nameof(Value)));

	/// <summary>
	/// Returns the wrapped value directly and raises no change event.
	/// </summary>
	public static implicit operator T(Observable<T> val) => val.value;
}
