// Stand-in for the Windows Phone 7 platform (Silverlight's TextBox, its Text binding and the Blend
// behaviour): setting Text raises TextChanged, and a binding's UpdateSource writes the box's text
// into the bound property of its source object.
using System.Windows.Data;

namespace System.Windows
{
    public sealed class DependencyProperty
    {
    }
}

namespace System.Windows.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextChangedEventArgs : EventArgs
    {
    }

    public class TextBox
    {
        public static readonly DependencyProperty TextProperty = new DependencyProperty();

        private string _text = string.Empty;
        private BindingExpression _textBinding;

        public event TextChangedEventHandler TextChanged;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value)
                    return;
                _text = value;
                if (TextChanged != null)
                    TextChanged(this, new TextChangedEventArgs());
            }
        }

        /// <summary>
        /// This stub ignores the property argument and always stores the binding as the text
        /// binding, unlike Silverlight, which binds the property it is given.
        /// </summary>
        public void SetBinding(DependencyProperty property, Binding binding)
        {
            _textBinding = new BindingExpression(this, binding);
        }

        public BindingExpression GetBindingExpression(DependencyProperty property)
        {
            return property == TextProperty ? _textBinding : null;
        }
    }
}

namespace System.Windows.Data
{
    public class Binding
    {
        public string Path { get; private set; }
        public object Source { get; set; }

        public Binding(string path)
        {
            Path = path;
        }
    }

    public class BindingExpression
    {
        private readonly Controls.TextBox _target;
        private readonly Binding _binding;

        public BindingExpression(Controls.TextBox target, Binding binding)
        {
            _target = target;
            _binding = binding;
        }

        public void UpdateSource()
        {
            // Path is read as one property name on Source, and the text is written with no
            // converter or nested path, both of which Silverlight bindings support.
            _binding.Source.GetType().GetProperty(_binding.Path).SetValue(_binding.Source, _target.Text);
        }
    }
}

namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> where T : class
    {
        public T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
