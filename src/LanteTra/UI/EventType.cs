/*
 * UI event kinds numbered from tap at 0 in declaration order, so adding a member in the middle
 * renumbers every member after it.
 */
namespace LanteTra.UI
{
    public enum EventType
    {
        tap,
        fingerDown,
        fingerUp,
        fingerOver,
        fingerOut,
        fingerHover,
        fingerMove,
        fingerDragStart,
        rebuild,
        _tabChange,
        _closeWindow,
        change,
        textRenderingComplite,
        enter,
        _inputUpdate,
        _onFocus,
        _onBlur,
        _dragStart,
        _drag,
        _dragEnd
    }
}
