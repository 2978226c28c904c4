using System;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

using DALLETRA.Extensions;
using DALLETRA.LicenceFacilitator;
using DALLETRA.MvvmCore;
using DALLETRA.Resources;
using DALLETRA.Security;
using DALLETRA.ViewModel;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ProjectEditor
{
  /// <summary>
  /// Entry point. The splash screen and the main window each run on their own STA thread with their
  /// own dispatcher, while the startup thread blocks until the main window's dispatcher loop ends.
  /// </summary>
  class Program
  {
    /// <summary>
    /// Set only after the main window's dispatcher loop returns. Both UI threads are background
    /// threads, so Main must wait on this or the process would end with them.
    /// </summary>
    static ManualResetEvent s_mre;
    static SplashScreen s_splashScreen;
    /// <summary>
    /// Serialises construction of the splash screen and the main window across their two threads.
    /// </summary>
    static readonly object s_lockObj = new object();

    /// <summary>
    /// Both stay null until the main window is built, and the handlers that use them do nothing
    /// while either is null.
    /// </summary>
    static DispatcherObject s_dispatcherObject;
    static IMainWindow s_mainWindow;

    static void Main(string[] args)
    {
      // Subscribed before anything else so that failures during the licence check are logged too.
      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

      // Determine whether sufficient licence exist to star the editor.
      LicenceDataCache cache = new LicenceDataCache();
      // Null, invalid, or lacking the ProjectEditor option all stop startup before any splash
      // screen is shown.
      ILicence licence = cache.CreateLicence();
      if (!CheckLicence(licence))
      {
        DisplayInvalidLicenceMessage();
        return;
      }

      // Construct and show the splash screen in an asynchronous manner
      ShowSplashScreenAsync(licence);

      // Downgrade the process render mode if the appropriate setting has been set.
      DowngradeProcessRenderModeIfNecessary();

      // Construct and show the main window in an asynchronous manner making use
      // of a manual reset event so that the current thread may block until it
      // has finished.
      s_mre = new ManualResetEvent(false);
      // Packed into one object because a parameterized thread start accepts a single argument.
      var data = Tuple.Create(licence, args);
      ShowMainWindowAsync(data);
      // Released by ShowMainWindow once its dispatcher has stopped, normally after the main window
      // closes.
      s_mre.WaitOne();
    }

    static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      // Exit the process immediately propagating the exception as the application
      // is at a potentially unstable state.
      // This event handler is application wide (that is it handles exceptions on
      // any thread which don't have a handler.
      // The exception is logged and some text is displayed to the user. This
      // task can be better performed here than at the original throw point as here
      // the user doesn't have to attempt to interact with the application that has
      // become unresponsive
      // We then exit the process
      // Note that it is important to close the process manager prior to any of
      // the message boxes so that the process manager isn't in a state
      // whereby it contains zombie processes - those which cannot be
      // opened nor closed
      string logFilePath = null;
      // ExceptionObject need not derive from Exception, so any other object is logged through its
      // ToString text.
      object exceptionObj = e.ExceptionObject;
      if (exceptionObj != null)
      {
        Exception ex = exceptionObj as Exception;
        if (ex == null)
          logFilePath = CreateExceptionLog(exceptionObj.ToString());
        else
          logFilePath = CreateExceptionLog(ex);
      }
      // Order matters: close the splash, queue the process manager close, and only then block on
      // the message box and exit with -1.
      CloseSplashScreen();
      CloseProcessManagerPermanently(s_dispatcherObject, s_mainWindow);
      DisplayUnexpectedErrorMessage(logFilePath);
      Environment.Exit(-1);
    }

    static string CreateExceptionLog(Exception ex)
    {
      string strException = ex.GetCompositeExceptionMessage(true);
      return CreateExceptionLog(strException);
    }

    static string CreateExceptionLog(string str)
    {
      // SpecialFolderOption.Create creates the base folder if it is missing.
      string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
      // Names resolve to the second, so two failures within the same second write to the same file
      // and the later one overwrites the earlier.
      string name = String.Format("AE_Err_{0:yyyy_MM_dd_HH_mm_ss}.log", DateTime.Now);
      string path = Path.Combine(folder, "VendorData");
      string filePath = Path.Combine(path, name);
      try
      {
        // Create the directory if it  doesn't exit
        if (!Directory.Exists(path))
          Directory.CreateDirectory(path);

        // The log holds only the encrypted text, never the plain exception message.
        string transformedStr = StringTransform.EncryptString(str);
        using (StreamWriter sw = new StreamWriter(filePath))
        {
          sw.Write(transformedStr);
        }
      }
      catch
      {
        // Any failure yields null, and the user is then told that no log file exists.
        filePath = null;
      }
      return filePath;
    }

    static bool CheckLicence(ILicence licence)
    {
      return licence != null && !licence.IsInvalid && licence.Supports(LicenceOption.EditorUsage);
    }

    static void ShowSplashScreenAsync(ILicence licence)
    {
      var thread = new Thread(ShowSplashScreen);
      // WPF windows require an STA thread.
      thread.SetApartmentState(ApartmentState.STA);
      // Background, so this thread never keeps the process alive by itself.
      thread.IsBackground = true;
      thread.Start(licence);
    }

    static void ShowSplashScreen(object param)
    {
      // Set the Synchronisation Context
      SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));

      var licence = (ILicence)param;
      // Shares the lock with main window creation so the two windows are never constructed at the
      // same moment.
      lock (s_lockObj)
      {
        // Create and show the window
        s_splashScreen = new SplashScreen(licence)
        {
          Cursor = Cursors.Wait,
          Topmost = true
        };
        s_splashScreen.Show();
        s_splashScreen.Activate();
      }
      // Run the thread's dispatcher
      Dispatcher.Run();
    }

    static void DowngradeProcessRenderModeIfNecessary()
    {
      // Only "true" or "false" parse, in any letter case. A missing key or any other value leaves
      // hardware rendering on. The setting applies to the whole process.
      var setting = ConfigurationManager.AppSettings["DisableHardwareAcceleration"];
      bool value;
      if (Boolean.TryParse(setting, out value))
      {
        if (value)
          RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
      }
    }

    static void ShowMainWindowAsync(Tuple<ILicence, string[]> data)
    {
      var thread = new Thread(ShowMainWindow);
      thread.SetApartmentState(ApartmentState.STA);
      thread.IsBackground = true;
      thread.Start(data);
    }

    static void ShowMainWindow(object param)
    {
      // Set the Synchronisation Context
      SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));

      // Register current thread as the UI thread
      UiSynchroniser.RegisterUiThread();

      // Load the App - can only be done once per thread
      App app = (App)Application.LoadComponent(new Uri("App.xaml", UriKind.Relative));

      var data = (Tuple<ILicence, string[]>)param;
      ILicence licence = data.Item1;
      string[] args = data.Item2;
      lock (s_lockObj)
      {
        // Register the dispatcher object
        MainWindow w = new MainWindow()
        {
          WindowStartupLocation = WindowStartupLocation.CenterScreen,
          Topmost = false,
        };
        // Kept so the exception handler and licence advice can post work to this window's thread.
        s_dispatcherObject = w;

        // The view models' message boxes are shown over this window.
        Services.MessageBoxMediatorMessageHandler.Register(w);

        // Show the window
        s_mainWindow = (IMainWindow)w.DataContext;
        // The splash stays visible until the main window has loaded, and startup arguments are
        // applied only at that point.
        w.Loaded += (s, a) =>
          {
            // Close the splash screen
            CloseSplashScreen();

            // Setup the application with the startup arguments
            // Note that one of the startup arguments may be to open a process
            s_mainWindow.SetStartupArgs(args);
          };
        // Ending this dispatcher makes Dispatcher.Run below return, which sets s_mre and lets Main
        // exit.
        w.Closed += (s, e) =>
          {
            // To prevent a memory leak upon the application being closed,
            // the dispatcher may be shutdown
            w.Dispatcher.InvokeShutdown();
          };
        w.Show();
        w.Activate();
      }

      // Determine whether to advise that the licence is invalid
      licence.Invalidated += (s, e) =>
        {
          // Invalidated may fire on any thread. AdviseOfInvalidLicence posts the work to the
          // window's dispatcher.
          AdviseOfInvalidLicence(s_dispatcherObject, s_mainWindow);
        };
      // Checked after subscribing so an invalidation that happened earlier is still reported. Run
      // is skipped if shutdown has already begun.
      if (licence.IsInvalid)
        AdviseOfInvalidLicence(s_dispatcherObject, s_mainWindow);

      // Run the thread's dispatcher
      if (!Dispatcher.CurrentDispatcher.HasShutdownStarted)
        Dispatcher.Run();

      // The manual reset event calls the Set() which releases the wait handle
      s_mre.Set();
    }

    /// <summary>
    /// May be called from any thread. The shutdown is posted to the splash screen's own dispatcher,
    /// and calls after the first one do nothing.
    /// </summary>
    static void CloseSplashScreen()
    {
      // Capture the reference
      SplashScreen ss = s_splashScreen;

      // Don't check disposal status
      if (ss == null)
        return;

      Action action = () =>
        {
          // Only the first posted shutdown clears s_splashScreen.
          if (!ss.Dispatcher.HasShutdownStarted)
          {
            ss.Dispatcher.InvokeShutdown();
            s_splashScreen = null;
          }
        };
      ss.Dispatcher.BeginInvoke(action);
    }

    /// <summary>
    /// Asynchronous: this returns before the advice is shown on the main window thread.
    /// </summary>
    static void AdviseOfInvalidLicence(DispatcherObject dispObj, IMainWindow mainWindow)
    {
      // Don't check disposal status
      if (dispObj == null || mainWindow == null)
        return;

      Action action = () =>
        {
          mainWindow.AdviseOfInvalidLicence();
        };
      dispObj.Dispatcher.BeginInvoke(action);
    }

    /// <summary>
    /// Asynchronous: this returns before the process manager has actually closed.
    /// </summary>
    static void CloseProcessManagerPermanently(DispatcherObject dispObj, IMainWindow mainWindow)
    {
      // Don't check disposal status
      if (dispObj == null || mainWindow == null)
        return;

      Action action = () =>
        {
          mainWindow.CloseProcessManagerPermanently();
        };
      dispObj.Dispatcher.BeginInvoke(action);
    }

    static void DisplayInvalidLicenceMessage()
    {
      MessageBox.Show(TextResources.MessageBox_Text_NoEditorLicenceFound,
        TextResources.UIApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
    }

    static void DisplayUnexpectedErrorMessage(string logFilePath)
    {
      string message = CompileErrorMessage(logFilePath);
      MessageBox.Show(message, TextResources.UIApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    static string CompileErrorMessage(string logFilePath)
    {
      // Two spaces separate the general error sentence from the log file sentence.
      string message = TextResources.MessageBox_Text_UnexpectedError + "  ";
      if (logFilePath == null)
        message += TextResources.MessageBox_Text_NoLogFile;
      else
        message += String.Format(TextResources.MessageBox_Test_MailLogFile, logFilePath);
      return message;
    }
  }
}
