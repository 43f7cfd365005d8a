using System;
using System.Drawing;
using System.Threading.Tasks;

namespace RalneRa.Common.UI.Commands
{
    public class ToggleButtonCommand : RalneRaCommand
    {
        private readonly RalneRaCommand pressedCommand;
        private readonly RalneRaCommand releasedCommand;

        public ToggleButtonCommand(RalneRaCommand pressedCommand, RalneRaCommand releasedCommand)
        {
            this.pressedCommand = pressedCommand;
            this.releasedCommand = releasedCommand;
            pressedCommand.Changed += (s, e) => OnChanged();
            releasedCommand.Changed += (s, e) => OnChanged();
        }

        public bool IsPressed => pressedCommand.CanExecute();

        private RalneRaCommand Current => IsPressed ? pressedCommand : releasedCommand;

        public override string Text => Current.Text;
        public override string ScreenTip => Current.ScreenTip;
        public override string SuperTip => Current.SuperTip;
        public override Uri ImageUri => Current.ImageUri;
        public override Bitmap Icon => Current.Icon;
        public override bool IsVisible => Current.IsVisible;

        public override bool CanExecute() => Current.CanExecute();

        protected override Task DoExecuteAsync() => Current.ExecuteAsync();
    }
}
