/*
 * Stores an accordion group's transition settings: Instant or Tween, with a duration of 0.3 by
 * default, exposed through properties.
 */
namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Unity adds these three components together with Accordion and blocks their removal while it
    /// remains.
    /// </summary>
    [RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ToggleGroup))]
    [AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
    public class Accordion : MonoBehaviour
    {
        public enum Transition { Instant, Tween }

        [SerializeField]
        Transition m_Transition = Transition.Instant;
        [SerializeField]
        float m_TransitionDuration = 0.3f;


        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }

        public float transitionDuration { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }

    }
}
