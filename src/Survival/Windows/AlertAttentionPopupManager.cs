using UnityEngine;

namespace Survival.Windows
{
    /// <summary>
    /// The alert window; it is opened through WindowsController with the alert's name.
    /// </summary>
    public class AlertAttentionPopupManager : MonoBehaviour
    {
    }
}
