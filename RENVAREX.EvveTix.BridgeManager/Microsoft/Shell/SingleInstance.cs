using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;
using log4net;

namespace Microsoft.Shell
{
    /// <summary>
    /// The application a later launch hands its command line arguments to.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// Window messages, as named by NativeMethods.MessageHandler.
    /// </summary>
    public enum WM
    {
        NULL = 0x0000,
        CLOSE = 0x0010,
        QUIT = 0x0012,
        SHOWWINDOW = 0x0018,
        ACTIVATEAPP = 0x001C,
        COPYDATA = 0x004A
    }

    /// <summary>
    /// Keeps one instance of the application per user. The first instance registers; a later launch
    /// hands its command line (exe path first) to the first instance, whose
    /// SignalExternalCommandLineArgs runs on the UI thread, and then ends.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static SingleInstanceChannel _channel;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            _channel = new SingleInstanceChannel(uniqueName + Environment.UserName);
            return _channel.Register(NativeMethods.CommandLineToArgvW(Environment.CommandLine), ActivateFirstInstance);
        }

        /// <summary>
        /// Ends the registration, so a later launch becomes the first instance.
        /// </summary>
        public static void Cleanup()
        {
            if (_channel != null)
            {
                _channel.Dispose();
                _channel = null;
            }
        }

        private static void ActivateFirstInstance(IList<string> args)
        {
            // Arguments that arrive before the application object exists have no one to go to.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
            }
        }
    }

    /// <summary>
    /// The part of SingleInstance beneath WPF: a named mutex tells the first instance from a later
    /// one, and a named pipe of the same name carries a later launch's arguments, one a line, to
    /// the first instance.
    /// </summary>
    public sealed class SingleInstanceChannel : IDisposable
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SingleInstanceChannel).Name);
        private readonly string _name;
        private Mutex _mutex;
        private bool _isFirstInstance;
        private volatile bool _disposed;
        private Action<IList<string>> _argumentsReceived;

        public SingleInstanceChannel(string name)
        {
            _name = name;
        }

        /// <summary>
        /// True for the first instance, which from now on passes every later launch's arguments to
        /// argumentsReceived; false for a later launch, whose args have then been sent.
        /// </summary>
        public bool Register(IList<string> args, Action<IList<string>> argumentsReceived)
        {
            _mutex = new Mutex(true, _name, out _isFirstInstance);
            if (_isFirstInstance)
            {
                _argumentsReceived = argumentsReceived;
                new Thread(Listen) { IsBackground = true, Name = "SingleInstance" }.Start();
            }
            else
            {
                SendArguments(args);
            }
            return _isFirstInstance;
        }

        private void Listen()
        {
            while (!_disposed)
            {
                try
                {
                    List<string> args = new List<string>();
                    using (NamedPipeServerStream server = new NamedPipeServerStream(_name, PipeDirection.In))
                    {
                        server.WaitForConnection();
                        using (StreamReader reader = new StreamReader(server))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                args.Add(line);
                            }
                        }
                    }

                    if (!_disposed)
                    {
                        _Logger.Info(string.Format("A later launch handed over {0} arguments.", args.Count));
                        _argumentsReceived(args);
                    }
                }
                catch (Exception ex)
                {
                    // A failed hand-over is logged; the first instance keeps running and listening.
                    _Logger.Error(ex);
                    Thread.Sleep(1000);
                }
            }
        }

        private void SendArguments(IList<string> args)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", _name, PipeDirection.Out))
                {
                    client.Connect(5000);
                    using (StreamWriter writer = new StreamWriter(client))
                    {
                        foreach (string arg in args)
                        {
                            writer.WriteLine(arg);
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is TimeoutException || ex is IOException)
            {
                _Logger.Error(string.Format("The running instance did not take the arguments: {0}", ex.Message));
            }
        }

        public void Dispose()
        {
            if (_isFirstInstance && !_disposed)
            {
                _disposed = true;
                // An empty connection wakes the listener, which then sees it is disposed.
                SendArguments(new string[0]);
                _mutex.ReleaseMutex();
            }
            _mutex.Dispose();
        }
    }
}
