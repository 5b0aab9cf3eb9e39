/*
 * Callback signature that receives whether the debugger is now visible.
 */
namespace SRDebugger
{
    public delegate void VisibilityChangedDelegate(bool isVisible);
}
