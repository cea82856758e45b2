// STAND-IN for the members of Caliburn.Micro's WPF platform package (not served here) that the
// code calls: IWindowManager with ShowDialog/ShowWindow, a WindowManager that shows a view model's
// view (found by Caliburn's naming convention) in its window, and Screen.TryClose. Everything else
// comes from the served Caliburn.Micro.Core, to which TryClose hands on.
namespace Caliburn.Micro
{
    using System;
    using System.Windows;

    /// <summary> Shows view models in windows. </summary>
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel);

        void ShowWindow(object rootModel);
    }

    /// <summary> Shows a view model in its view, a window, bound to the model. </summary>
    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel)
        {
            return CreateWindow(rootModel).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel)
        {
            CreateWindow(rootModel).Show();
        }

        private static Window CreateWindow(object rootModel)
        {
            var window = (Window)ViewLocator.LocateForModel(rootModel, null, null);
            window.DataContext = rootModel;
            (rootModel as IViewAware)?.AttachView(window, null);
            return window;
        }
    }

    /// <summary> Finds views by Caliburn's naming convention: …ViewModels.XViewModel shows in …Views.XView. </summary>
    public static class ViewLocator
    {
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            Type modelType = model.GetType();
            string viewName = modelType.Namespace.Replace("ViewModels", "Views") + "." + modelType.Name.Substring(0, modelType.Name.Length - "Model".Length);
            return (UIElement)Activator.CreateInstance(modelType.Assembly.GetType(viewName, true));
        }
    }

    /// <summary> Screen's TryClose, handing on to Core's TryCloseAsync. </summary>
    public static class ScreenTryCloseExtensions
    {
        /// <summary> Closes the screen and the window its view is in; a dialog returns the result. </summary>
        public static void TryClose(this Screen screen, bool? dialogResult = null)
        {
            screen.TryCloseAsync(dialogResult);

            // Core's own close action leaves the view alone: close its window here
            var view = screen.GetView(null) as DependencyObject;
            Window window = view == null ? null : Window.GetWindow(view);
            if (window == null)
            {
                return;
            }

            if (dialogResult != null)
            {
                window.DialogResult = dialogResult;
            }
            else
            {
                window.Close();
            }
        }
    }
}
