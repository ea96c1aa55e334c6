/*
 * Checks that UpdateTextBindingOnTextChanged copies a TextBox's text into its bound source on each
 * TextChanged while attached. It also checks that copying stops after Detach and that a box with
 * no Text binding is tolerated.
 */
using BrideTia.WP7.Toolkit.Interactivity;
using System.Windows.Controls;
using System.Windows.Data;
using Xunit;

namespace BrideTia.WP7.Toolkit.Tests
{
    public class TextBindingTests
    {
        public class Person
        {
            public string Name { get; set; }
        }

        [Fact]
        public void TextReachesTheSourceOnEveryChangeUntilDetached()
        {
            var person = new Person();
            var box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new Binding("Name") { Source = person });
            var behavior = new UpdateTextBindingOnTextChanged();
            behavior.Attach(box);

            box.Text = "A";
            Assert.Equal("A", person.Name);
            box.Text = "An";
            Assert.Equal("An", person.Name);

            behavior.Detach();
            box.Text = "Ann";
            // After Detach the source keeps "An", even though the box now reads "Ann".
            Assert.Equal("An", person.Name);

            var unbound = new TextBox();
            new UpdateTextBindingOnTextChanged().Attach(unbound);
            // GetBindingExpression gives null for this box, and typing into it is expected not to
            // throw.
            unbound.Text = "typed";
        }
    }
}
