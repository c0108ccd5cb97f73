// Stand-in for the maker's framework (working): analytics, windows, the HUD and the logger D.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Acme.Analytics
{
    public class AnalyticsManager
    {
        public void Event(string name) => Event(name, new Dictionary<string, object>());

        public void Event(string name, Dictionary<string, object> parameters) =>
            Debug.Log("[Analytics] " + name + " " + JsonConvert.SerializeObject(parameters));
    }
}

namespace Acme.Gui
{
    public class UIHudController : MonoBehaviour
    {
    }
}

namespace Acme.Gui.Signals
{
    public class OpenSignal<TWindow, TArg>
    {
        public void Fire(TArg arg) => Debug.Log("[Windows] open " + typeof(TWindow).Name + " with " + arg);
    }
}

namespace Acme.Gui.Controllers
{
    using Acme.Gui.Signals;

    public class WindowsController
    {
        public OpenSignal<TWindow, TArg> Window<TWindow, TArg>() => new OpenSignal<TWindow, TArg>();
    }
}

/// <summary>The framework's coloured logger: D.Plain(text).Green.Log() writes the text through Debug.Log.</summary>
public class D
{
    private string _text;

    public static D Plain(string text) => new D {_text = text};

    public D Green => this;

    public void Log() => Debug.Log(_text);
}
