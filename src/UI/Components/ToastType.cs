/*
 * Four toast kinds, Info, Warning, Error and Success, with Info as the zero default.
 */
namespace UI.Components
{
    public enum ToastType { Info, Warning, Error, Success }
}
