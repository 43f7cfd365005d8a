/*
 * Declares an empty public class with no fields or methods, so its instances carry no state and do
 * nothing.
 */
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Runtime.Client;
using RalneRa.UI.Main;
using RalneRa.UI.Main.Commands;
using Unity;
using DockStyle = System.Windows.Forms.DockStyle;
using UserControl = System.Windows.Forms.UserControl;

namespace RalneRa.UI.Undocked
{
    public class UndockedWindowManager
    {
    }
}
