/*
 * Starts the WPF application with a splash window as its first window.
 */
using System;
using System.Windows;

namespace App.Launcher
{
    public static class Program
    {
        /// <summary>
        /// WPF windows need an STA thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            new Application().Run(new SplashWindow());
        }
    }
}
