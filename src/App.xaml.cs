/*
 * Chooses between batch and interactive start from the parsed arguments. An output path triggers
 * VMWindowMain's automatic mode with no window and a process exit code; anything else opens the
 * main window.
 */
using System;
using System.Windows;
using CommandLine;
using LabelsMaker.Models;
using LabelsMaker.ViewModels;
using LabelsMaker.Views.Windows;

namespace LabelsMaker
{
    /// <summary>
    /// Запуск программы: с путем к выходному файлу (-u) - создание pdf без окна, иначе - главное окно
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // A failed parse gives NotParsed, so the cast yields null, options stays null and
            // start-up falls through to the window.
            var options = (Parser.Default.ParseArguments<StartUpOptions>(e.Args) as Parsed<StartUpOptions>)?.Value;
            if (options?.PathToOutFile != null)
            {
                var result = new VMWindowMain().AutoModeExcecute(options);
                if (!result.Item1)
                    Console.Error.WriteLine(result.Item2);
                // The exit code is 0 on success and 1 on failure; the return keeps the window from
                // being created.
                Shutdown(result.Item1 ? 0 : 1);
                return;
            }

            new WindowMain() { DataContext = new VMWindowMain() }.Show();
        }
    }
}
