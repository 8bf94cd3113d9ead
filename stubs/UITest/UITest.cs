// Stand-in for the UI-test framework (global UITest base class with WaitFor/Press/LoadScene and its
// conditions) plus UITestRunner, which runs a test class's [UISetUp], [UITest] and [UITearDown] methods
// as coroutines in the frame loop and reports one "[UITest] Class.Method PASSED|FAILED: reason" line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class UITest : MonoBehaviour
{
    // Virtual seconds a WaitFor (or Press waiting for its object) may take before the test fails.
    public const float WaitTimeout = 10f;
    internal string failure;

    protected Coroutine WaitFor(Condition condition) => StartCoroutine(Wait(condition.Satisfied, condition.ToString()));
    protected Coroutine WaitFor(Func<bool> condition) => StartCoroutine(Wait(condition, "condition"));

    IEnumerator Wait(Func<bool> satisfied, string what)
    {
        float until = Time.time + WaitTimeout;
        while (!satisfied())
        {
            if (Time.time >= until) { failure = failure ?? "timed out waiting for " + what; yield break; }
            yield return null;
        }
    }

    protected Coroutine Press(string objectName) => StartCoroutine(PressRoutine(objectName));
    IEnumerator PressRoutine(string objectName)
    {
        yield return WaitFor(new ObjectAppeared(objectName));
        if (failure == null) Engine.Tap(objectName);
        yield return null;
    }

    protected Coroutine Press(GameObject o) => StartCoroutine(PressObject(o));
    IEnumerator PressObject(GameObject o)
    {
        Engine.Tap(o);
        yield return null;
    }

    protected Coroutine LoadScene(string name) => StartCoroutine(LoadSceneRoutine(name));
    IEnumerator LoadSceneRoutine(string name)
    {
        SceneManager.LoadScene(name);
        yield return WaitFor(new SceneLoaded(name));
    }

    protected abstract class Condition
    {
        protected readonly string param;
        protected Condition(string param) { this.param = param; }
        public abstract bool Satisfied();
        public override string ToString() => GetType().Name + " " + param;
    }

    protected class ObjectAppeared : Condition
    {
        public ObjectAppeared(string name) : base(name) { }
        public override bool Satisfied() => GameObject.Find(param) != null;
    }

    protected class ObjectDisappeared : Condition
    {
        public ObjectDisappeared(string name) : base(name) { }
        public override bool Satisfied() => GameObject.Find(param) == null;
    }

    protected class SceneLoaded : Condition
    {
        public SceneLoaded(string name) : base(name) { }
        public override bool Satisfied() => SceneManager.GetActiveScene().name == param;
    }
}

public sealed class UITestResult
{
    public string Name { get; internal set; }
    public bool Passed => Reason == null;
    public string Reason { get; internal set; }
}

public static class UITestRunner
{
    // Call from outside the frame loop: it runs frames itself, each test (or the one named) for at most maxSeconds of virtual time.
    public static List<UITestResult> Run(Type testClass, string only = null, float maxSeconds = 300f)
    {
        var go = new GameObject(testClass.Name);
        Object.DontDestroyOnLoad(go);
        var test = (UITest)go.AddComponent(testClass);
        MethodInfo[] Marked(string attribute) => testClass.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.GetCustomAttributes(true).Any(a => a.GetType().Name == attribute)).ToArray();
        MethodInfo[] setUps = Marked("UISetUpAttribute"), tearDowns = Marked("UITearDownAttribute");
        var results = new List<UITestResult>();
        if (Marked("UITestAttribute").Length == 0) Debug.Log("[UITest] " + testClass.Name + ": no [UITest] methods");
        foreach (MethodInfo method in Marked("UITestAttribute").Where(m => only == null || m.Name == only))
        {
            bool done = false;
            test.failure = null;
            test.StartCoroutine(RunOne(test, setUps, method, tearDowns, () => done = true));
            for (float end = Time.time + maxSeconds; !done && Time.time < end;) Engine.Frame();
            var result = new UITestResult { Name = testClass.Name + "." + method.Name, Reason = done ? test.failure : "did not finish within " + maxSeconds + " s" };
            test.StopAllCoroutines();
            results.Add(result);
            Debug.Log("[UITest] " + result.Name + (result.Passed ? " PASSED" : " FAILED: " + result.Reason));
        }
        Object.Destroy(go);
        return results;
    }

    static IEnumerator RunOne(UITest test, MethodInfo[] setUps, MethodInfo method, MethodInfo[] tearDowns, Action done)
    {
        foreach (MethodInfo m in setUps) if (test.failure == null) yield return test.StartCoroutine(Step(test, m));
        if (test.failure == null) yield return test.StartCoroutine(Step(test, method));
        string failure = test.failure;
        test.failure = null;
        foreach (MethodInfo m in tearDowns) yield return test.StartCoroutine(Step(test, m));
        test.failure = failure ?? test.failure;
        done();
    }

    // Steps the test method itself so that an exception or a timed-out WaitFor ends it as failed.
    static IEnumerator Step(UITest test, MethodInfo m)
    {
        IEnumerator e;
        try
        {
            object r = m.Invoke(test, null);
            e = (r as IEnumerable)?.GetEnumerator() ?? r as IEnumerator;
        }
        catch (TargetInvocationException x) { test.failure = Describe(x.InnerException); yield break; }
        while (e != null && test.failure == null)
        {
            object current;
            try
            {
                if (!e.MoveNext()) yield break;
                current = e.Current;
            }
            catch (Exception x) { test.failure = Describe(x); yield break; }
            yield return current;
        }
    }

    static string Describe(Exception e) => e.GetType().Name + ": " + e.Message + " (" + e.StackTrace?.Split('\n')[0].Trim() + ")";
}
