/*
 * Runs the WPF application with MainWindow as its single starting window.
 */
using System;
using System.Windows;

namespace _5580_Signal_Conditioner
{
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run(new Views.MainWindow());
        }
    }
}
