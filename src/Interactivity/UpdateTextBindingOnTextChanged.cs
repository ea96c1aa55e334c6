/*
 * Behavior that pushes a TextBox's text into its bound source on each TextChanged, instead of
 * waiting for the binding's own update trigger. It captures the Text binding expression when
 * attached, calls UpdateSource on every change, and unhooks the handler and drops the expression
 * when detached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace BrideTia.WP7.Toolkit.Interactivity
{
    public class UpdateTextBindingOnTextChanged : Behavior<TextBox>
    {
        #region Members

        private System.Windows.Data.BindingExpression _expression;

        #endregion

        #region Overridden

        protected override void OnAttached()
        {
            base.OnAttached();

            // The expression is read once here, so a Text binding assigned after attachment is not
            // updated by this behavior.
            _expression = this.AssociatedObject.GetBindingExpression(TextBox.TextProperty);
            this.AssociatedObject.TextChanged += new TextChangedEventHandler(this.OnTextChanged);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.TextChanged -= new TextChangedEventHandler(this.OnTextChanged);
            this._expression = null;
        }

        #endregion

        #region Events

        private void OnTextChanged(object sender, EventArgs args)
        {
            // Does nothing when no binding existed at attach time, since _expression is then null.
            if (this._expression != null)
                this._expression.UpdateSource();
        }

        #endregion
    }
}
