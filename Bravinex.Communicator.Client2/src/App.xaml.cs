/*
 * Starts the WPF application. A single-instance check decides whether this process goes on; then
 * the Prism bootstrapper builds the container and shell, and the string dictionary is chosen from
 * settings or the installed UI culture. The static dictionary created at startup is later
 * re-pointed by UpdateAppLanguage, so SetLanguageDictionary must run before any language change.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO;

using System.Windows;
using Unity;
using System.Globalization;

using Bravinex.Conferencing.Client.Tools;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Client2.Views.Controls;
using System.Security.AccessControl;
using Bravinex.Communicator.Infrastructure.Service.Tools;

using VP8Codec;
using Bravinex.Conferencing.Client.Tools.Audio;

namespace Bravinex.Communicator.Client2 {
	public partial class App : Application {
		AudioDevice ad;
		
		/// <summary>
		/// GetCommandLineArgs puts the executable path at index zero, so Length &gt; 1 means extra
		/// arguments were passed, as in the relaunch Logout starts. That case, or a null array,
		/// passes true to SingleInstance.Start. When Start returns false, the first instance is
		/// shown and this one shuts down.
		/// </summary>
		protected override void OnStartup(StartupEventArgs e) {
			if(!SingleInstance.Start(Environment.GetCommandLineArgs() == null || Environment.GetCommandLineArgs().Length > 1)) {
				SingleInstance.ShowFirstInstance();
				Current.Shutdown();
				return;
			}			
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			// Startup failures are shown in a message box and logged rather than rethrown, so
			// execution still reaches the Stop check below.
			try {
				base.OnStartup(e);
				new Bootstraper().Run();
				SetLanguageDictionary();
			} catch(Exception ex) {
				MessageBox.Show(ex.ToString());
				Bravinex.Communicator.Infrastructure.Service.Tools.LogTools.Logger.LogMessage("<[Critical exception]>\t ("+(ex.Message ?? "?")+"): "+ex.StackTrace);
			}
			// A null array makes this lifted comparison false, so Stop runs only when no extra
			// arguments were passed.
			if(Environment.GetCommandLineArgs()?.Length <= 1) {
				SingleInstance.Stop();
			}
			
		}

		/// <summary>
		/// Logs the message and stack trace, using ? when the object is not an Exception, then
		/// blocks the thread for one second.
		/// </summary>
		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {			
			Bravinex.Communicator.Infrastructure.Service.Tools.LogTools.Logger.LogMessage("<[Unhandled exception]>\t (" + ((e?.ExceptionObject as Exception)?.Message ?? "?") + "): " + ((e?.ExceptionObject as Exception)?.StackTrace ?? "?"));
			Thread.Sleep(1000);

		}
		 
		private void Reader_FrameReceived(object sender, AudioFrameEventArgs e) {
			ad.AddSamplesDirectly(e.Frame, 0, e.Produced);
		}

		public App() {}

		#region Localization
		private static ResourceDictionary localizationDictionary;
		/// <summary>
		/// Settings index 1 gives pl-PL, 2 gives en-EN, and anything else falls back to the
		/// installed UI culture. Any culture containing pl or PL switches the thread cultures to
		/// pl-PL, but only the exact string pl-PL picks the Polish dictionary; en-US or en-EN load
		/// StringResources.xaml.
		/// </summary>
		private void SetLanguageDictionary() {
			string culture = GetCultureByIndex( ((Bootstraper.Instance.Container.Resolve(typeof(SettingsService),"SettingsService") as SettingsService)).Others.SelectedLanguage);//set in settings
			if(culture == null) culture = GetSystemCulture();
			if(culture.Contains("pl")||culture.Contains("PL")) {
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl-PL");
				Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
			}
			Uri uri = GetLanguageUri(culture);
			
			localizationDictionary = new ResourceDictionary() {
				Source = uri
			};
			Resources.MergedDictionaries.Add(localizationDictionary);
		}

		/// <summary>
		/// Change app language
		/// </summary>
		/// <param name="languageIndex"> 0=system, 1=polish, 2=english</param>
		public static void UpdateAppLanguage(int? languageIndex = null) {
			// Index 0, null or unknown uses the system culture; only the dictionary source
			// changes, not the thread cultures.
			string culture = GetCultureByIndex(languageIndex);
			if(culture == null) culture = GetSystemCulture();
			ChangeLanguage(GetLanguageUri(culture));
		}

		private static string GetSystemCulture() { return CultureInfo.InstalledUICulture.ToString(); }
		private static string GetCultureByIndex( int?index ) {
			if(index != null) {
				switch(index) {
					case 1:
						return "pl-PL";
					case 2:
						return "en-EN";
				}
			}
			return null;
		}

		private static Uri GetLanguageUri(string culture) {
			string dictionaryName = @".." + Path.DirectorySeparatorChar + @"Resources" + Path.DirectorySeparatorChar + @"Localization" + Path.DirectorySeparatorChar;
			string dictionaryFullName = "StringResources.xaml";
			if(culture == "pl-PL") dictionaryFullName = "StringResources.pl-PL.xaml";
			else dictionaryFullName = "StringResources.xaml";
			return new Uri(dictionaryName + dictionaryFullName, UriKind.Relative);
		}

		/// <summary>
		/// Reuses the instance already merged into Resources, so nothing is re-added; it must first
		/// have been created by SetLanguageDictionary.
		/// </summary>
		private static void ChangeLanguage(Uri dictionary) {
			localizationDictionary.Clear();
			localizationDictionary.Source = dictionary;

		}
		#endregion
	}
}
