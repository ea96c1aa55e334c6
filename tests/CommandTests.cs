/*
 * Checks RelayCommand. Execute hands its parameter to the action, CanExecute follows the predicate
 * or is true when none is given, RaiseCanExecuteChanged raises CanExecuteChanged, and a null
 * action throws ArgumentNullException.
 */
using BrideTia.WP7.Toolkit.Base;
using System;
using Xunit;

namespace BrideTia.WP7.Toolkit.Tests
{
    public class CommandTests
    {
        [Fact]
        public void ExecuteRunsTheActionAndCanExecuteFollowsThePredicate()
        {
            object received = null;
            var command = new RelayCommand(p => received = p, p => p is string);

            command.Execute("go");

            Assert.Equal("go", received);
            Assert.True(command.CanExecute("go"));
            // 1 is not a string, so the predicate refuses it.
            Assert.False(command.CanExecute(1));
            Assert.True(new RelayCommand(p => { }).CanExecute(null));

            bool raised = false;
            command.CanExecuteChanged += (s, e) => raised = true;
            command.RaiseCanExecuteChanged();
            Assert.True(raised);
        }

        [Fact]
        public void NullActionIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() => new RelayCommand(null));
        }
    }
}
