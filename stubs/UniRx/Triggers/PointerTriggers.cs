// Stand-in for UniRx.Triggers: pointer event streams from hidden trigger components on the GameObject.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public abstract class ObservablePointerTriggerBase : MonoBehaviour
    {
        internal readonly Subject<PointerEventData> subject = new Subject<PointerEventData>();
        /// <summary>
        /// Unlike UniRx triggers, a subscriber added after destruction gets no completion here,
        /// because this stub's Subject keeps no completed state.
        /// </summary>
        void OnDestroy() => subject.OnCompleted();
    }

    public class ObservablePointerEnterTrigger : ObservablePointerTriggerBase, IPointerEnterHandler { public void OnPointerEnter(PointerEventData e) => subject.OnNext(e); }
    public class ObservablePointerExitTrigger : ObservablePointerTriggerBase, IPointerExitHandler { public void OnPointerExit(PointerEventData e) => subject.OnNext(e); }
    public class ObservablePointerDownTrigger : ObservablePointerTriggerBase, IPointerDownHandler { public void OnPointerDown(PointerEventData e) => subject.OnNext(e); }
    public class ObservablePointerUpTrigger : ObservablePointerTriggerBase, IPointerUpHandler { public void OnPointerUp(PointerEventData e) => subject.OnNext(e); }

    public static class ObservableTriggerExtensions
    {
        static Subject<PointerEventData> G<T>(Component c) where T : ObservablePointerTriggerBase, new() => ObservableExtensions.GetOrAdd<T>(c).subject;
        public static IObservable<PointerEventData> OnPointerEnterAsObservable(this Component c) => G<ObservablePointerEnterTrigger>(c);
        public static IObservable<PointerEventData> OnPointerExitAsObservable(this Component c) => G<ObservablePointerExitTrigger>(c);
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component c) => G<ObservablePointerDownTrigger>(c);
        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component c) => G<ObservablePointerUpTrigger>(c);
    }
}
