/*
 * Tests the view-model base types: a RelayCommand stops running its action once disposed, an
 * AsyncRelayCommand runs its function once per ExecuteAsync, and SetProperty raises
 * PropertyChanged only when the stored value actually changes.
 */
using System.Threading.Tasks;
using PriraRa.Installer.ViewModels.Base;
using PriraRa.Installer.ViewModels.Base.Commands;
using Xunit;

namespace PriraRa.Installer.Tests
{
    public class BindingTests
    {
        /// <summary>
        /// Gives the test a property whose setter goes through SetProperty.
        /// </summary>
        private class Bindable : NotificationObject
        {
            private int _value;

            public int Value
            {
                get => _value;
                set => SetProperty(ref _value, value, nameof(Value));
            }
        }

        [Fact]
        public async Task CommandsRunTheirActionUntilDisposed()
        {
            var runs = 0;
            var command = new RelayCommand(() => runs++);

            Assert.True(command.CanExecute(null));
            command.Execute(null);
            command.Dispose();
            // After Dispose, this call must do nothing, so runs stays at 1 and CanExecute turns
            // false.
            command.Execute(null);

            Assert.Equal(1, runs);
            Assert.False(command.CanExecute(null));

            var asyncRuns = 0;
            await new AsyncRelayCommand(() => Task.FromResult(++asyncRuns)).ExecuteAsync(null);
            Assert.Equal(1, asyncRuns);
        }

        [Fact]
        public void SetPropertyRaisesPropertyChangedOnlyForANewValue()
        {
            var bindable = new Bindable();
            var raised = 0;
            bindable.PropertyChanged += (sender, args) => raised++;

            bindable.Value = 1;
            // Assigning the same value again must not raise, so the count stays at 1.
            bindable.Value = 1;

            Assert.Equal(1, raised);
        }
    }
}
