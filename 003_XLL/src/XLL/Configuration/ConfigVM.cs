/*
 * Contracts for configuration pages: a source yields per-app view models, each with its UI and a
 * Save action.
 */
using System.Collections.Generic;
using System.Windows;

namespace RalneRa.XLL.Configuration
{
    interface IConfigsSource
    {
        IEnumerable<ICustomControlConfigVM> GetConfigs();
    }

    interface ICustomControlConfigVM
    {
        string AppName { get; }

        FrameworkElement UI { get; }

        void Save();
    }
}
