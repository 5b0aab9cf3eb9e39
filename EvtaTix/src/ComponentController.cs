/// <summary>
/// Base of the small UI components that UIManager adds into lists and grids.
/// </summary>
public abstract class ComponentController : InteractableUIElement
{
}
