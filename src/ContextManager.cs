using System.Collections.Generic;
using Velrolia.CodyCross.Controller;

/// <summary>
/// The stack of shown contexts. The back key goes to the topmost one: the lowest ContextPriority
/// value first (so the preloader, whose OnBack does nothing, blocks it while shown, and a modal
/// takes it before an internal panel), and among equals the one added last. With no context
/// shown, it goes to the current scene.
/// </summary>
public static class ContextManager
{
    private static readonly List<BackableMonoBehaviour> Contexts = new List<BackableMonoBehaviour>();

    /// <summary>
    /// Adding a context that is already there moves it to the top of its priority.
    /// </summary>
    public static void AddContext(BackableMonoBehaviour context)
    {
        Contexts.Remove(context);
        Contexts.Add(context);
    }

    public static void RemoveContext(BackableMonoBehaviour context)
    {
        Contexts.Remove(context);
    }

    public static void Back()
    {
        // Contexts destroyed without a Hide, e.g. along with their scene, are dropped first.
        Contexts.RemoveAll(context => context == null);

        BackableMonoBehaviour top = null;
        foreach (BackableMonoBehaviour context in Contexts)
        {
            if (top == null || context.Priority <= top.Priority)
            {
                top = context;
            }
        }

        if (top != null)
        {
            top.OnBack();
        }
        else
        {
            SceneController.Current.OnBack();
        }
    }
}
