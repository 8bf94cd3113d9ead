using UnityEngine;

/// <summary>
/// A part of the screen that takes the back key while it is shown. Show and Hide only register it
/// with ContextManager and remove it again; each subclass shows and hides its own object, some
/// with an animation.
/// </summary>
public abstract class BackableMonoBehaviour : MonoBehaviour
{
    public abstract ContextPriority Priority { get; }

    /// <summary>
    /// By default the back key closes the context.
    /// </summary>
    public virtual void OnBack()
    {
        Hide();
    }

    public virtual void Show()
    {
        ContextManager.AddContext(this);
    }

    public virtual void Hide()
    {
        ContextManager.RemoveContext(this);
    }
}
