/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class FitChildHeight : MonoBehaviour
    {
    }
}
