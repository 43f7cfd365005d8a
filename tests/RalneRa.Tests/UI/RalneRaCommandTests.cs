using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using Xunit;

namespace RalneRa.Tests.UI
{
    public class RalneRaCommandTests
    {
        private class CountingCommand : RalneRaCommand
        {
            public bool Enabled;
            public int Runs;

            public CountingCommand() : base(null) { }
            public override string Text => Enabled ? "Stop" : "Start";
            public override bool IsVisible => Enabled;
            public override bool CanExecute() => Enabled;
            public void Toggle() { Enabled = !Enabled; OnChanged(); }

            protected override Task DoExecuteAsync()
            {
                Runs++;
                return Task.CompletedTask;
            }
        }

        private class FailingCommand : RalneRaCommand
        {
            public FailingCommand(IDialogService dialogService) : base(dialogService) { }
            public override string Text => "Refresh";

            protected override async Task DoExecuteAsync()
            {
                await Task.Yield();
                throw new InvalidOperationException("Sheet is locked");
            }
        }

        [Fact]
        public void RibbonBinding_ReportsCommandState_AndRunsItOnlyWhenItCanExecute()
        {
            var command = new CountingCommand();
            var invalidated = new List<string>();
            var binding = new ExcelRibbonButtonBinding("btnRun", command, invalidated.Add);

            binding.Process("btnRun");
            Assert.Equal(0, command.Runs);
            Assert.False(binding.IsEnabled);
            Assert.False(binding.IsVisible);

            command.Toggle();
            Assert.Equal(new[] { "btnRun" }, invalidated);
            Assert.Equal("Stop", binding.Text);
            Assert.True(binding.IsEnabled);
            Assert.True(binding.IsVisible);
            binding.Process("btnRun");
            Assert.Equal(1, command.Runs);
        }

        [Fact]
        public async Task ErrorInCommand_IsShownThroughTheDialogService()
        {
            var dialogs = new RecordingDialogService();
            IRalneRaCommand command = new FailingCommand(dialogs);

            await command.ExecuteAsync();

            Assert.Equal(new[] { "Refresh: Sheet is locked" }, dialogs.Errors);
        }
    }
}
