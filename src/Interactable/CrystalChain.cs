/*
 * Links crystals into a chain: each crystal holds a flags state, and when the flags covered by the
 * All mask become fully set or unset, it turns its target crystal on or off after the ray's travel
 * time. The Light mask drives the particle ray and the animator's "Power" bool, and rotating the
 * ray decides whether the Direct flag is set. CrystalChainBlock counts incoming lights and
 * activates at zero, while CrystalChainStart sets itself up and lights itself in Awake.
 * OnStartObject must run before the other methods, because it caches the animator and both ray
 * lifetimes.
 */
using UnityEngine;
using System.Collections;

namespace Interactable
{
    public class CrystalChain : MonoBehaviour
    {
        [SerializeField]
        protected CrystalChain _target;
        [SerializeField]
        protected ParticleSystem _ray;
        private float rayTargetLifeTime;
        private float rayDefaultLifeTime;

        /// <summary>
        /// Hashed once so that SetState can set the animator bool without looking up the parameter
        /// string each time.
        /// </summary>
        private readonly int _boolIsOn = Animator.StringToHash("Power");

        public ParticleSystem.MinMaxGradient RayColor
        {
            get => _ray.main.startColor;
            // The main module is copied to a local and written through, which is how Unity applies
            // particle module settings.
            set
            {
                var main = _ray.main;
                main.startColor = value;
            }
        }

        public Quaternion GetTargetDirection()
        {
            // Rotation that turns the up axis toward the target; a target straight to the right
            // gives a turn of -90 degrees around z.
            return Quaternion.FromToRotation(Vector2.up, _target.GetPosition() - GetPosition());
        }

        public void OnStartObject()
        {
            _ray.transform.localPosition = new Vector3(0, 0, -3);
            _animator = GetComponentInChildren<Animator>();
            // Kept so that SetRayState(false) can restore the normal lifetime after a direct ray.
            rayDefaultLifeTime = _ray.main.startLifetimeMultiplier;
            // The lifetime is the distance divided by the speed, so particles die where the target
            // stands: a distance of 6 at speed 2 gives 3 seconds, which SetTargetActive also uses
            // as its delay.
            rayTargetLifeTime = (_target.GetPosition() - GetPosition()).magnitude / _ray.main.startSpeedMultiplier;
            var emission = _ray.emission;
            emission.enabled = true;
        }

        private Vector2 GetPosition()
        {
            return transform.position;
        }

        public void Build()
        {
            SetState(CrystalState.Build, true);
            if(_animator)
                _animator.SetTrigger("Next");
        }

        private void SetState(CrystalState s, bool isOn)
        {
            // Read before the flag changes, so that only a change in the All mask is passed on to
            // the target.
            var prevIsStateComplete = IsStateComplete();
            if(isOn)
                _state |= s;
            else
                _state &= ~s;
            _animator?.SetBool(_boolIsOn, IsLightComplete());
            if(IsLightComplete())
                _ray.Play();
            else
                _ray.Stop();
            if(prevIsStateComplete != IsStateComplete())
                StartCoroutine(SetTargetActive(!prevIsStateComplete));
        }

        private bool IsStateComplete()
        {
            return (_state & CrystalState.All) == CrystalState.All;
        }

        private bool IsLightComplete()
        {
            return (_state & CrystalState.Light) == CrystalState.Light;
        }

        CrystalState _state;
        Coroutine _rotate;
        public void SetLightRotation(Quaternion to, bool isValid)
        {
            // A running turn is stopped first so that two coroutines never write the rotation at
            // once.
            if(_rotate != null)
                StopCoroutine(_rotate);
            _rotate = StartCoroutine(Rotate(to, isValid));
        }

        private IEnumerator Rotate(Quaternion to, bool isValid)
        {
            var rayTransform = _ray.transform.parent;
            var start = rayTransform.localRotation;
            if(start == to)
                yield break;

            // The ray is not direct while it turns.
            SetRayState(false);

            // t grows by the frame time up to 1, so each turn takes about one second.
            for(float t = 0; t < 1; t += Time.deltaTime)
            {
                rayTransform.localRotation = Quaternion.Lerp(start, to, t);
                yield return null;
            }

            // Only a valid direction makes the ray direct again and stretches it to the target.
            SetRayState(isValid);
            rayTransform.localRotation = to;
            _rotate = null;
        }

        protected void SetRayState(bool IsDirect)
        {
            {
                var main = _ray.main;
                main.startLifetimeMultiplier = IsDirect ? rayTargetLifeTime : rayDefaultLifeTime;
                SetState(CrystalState.Direct, IsDirect);
            }
        }

        private IEnumerator SetTargetActive(bool isOn)
        {
            // Waits the ray's travel time so that the target reacts when the particles arrive.
            yield return new WaitForSeconds(rayTargetLifeTime);
            _target.SetLightOn(isOn);
        }


        protected virtual void SetLightOn(bool isOn)
        {
            SetState(CrystalState.On, isOn);
        }

        private Animator _animator;
    }

    public class CrystalChainBlock : CrystalChain
    {
        [SerializeField]
        int _needLightCount = 3;

        protected override void SetLightOn(bool isOn)
        {
            // Each incoming light counts down and each lost light counts back up; with the default
            // of 3, the third light activates the block.
            _needLightCount += isOn ? -1 : 1;
            // Fires only on reaching exactly zero, so dropping back above zero and returning
            // activates the block again.
            if(_needLightCount == 0)
                Activate();
        }

        private void Activate()
        {
            var objectAnimator = GetComponentInChildren<Animator>();
            objectAnimator.SetTrigger("Next");
            // Clears the special requirement icon from the current state's price.
            GetComponent<InteractableObject>().CurrentState.Price.SpecialRequirementsSprite = null;
        }
    }

    public class CrystalChainStart : CrystalChain
    {
        private void Awake() {
            // The ray is hidden while it is raised and aimed, takes the target's colour, and is
            // then shown; Build, a direct ray and SetLightOn(true) set the Build, Direct and On
            // flags on this first crystal.
            OnStartObject();
            _ray.gameObject.SetActive(false);
            _ray.transform.parent.position += Vector3.up * 0.3f;
            _ray.transform.parent.rotation = GetTargetDirection();
            RayColor = _target.RayColor;
            Build();
            SetRayState(true);
            _ray.gameObject.SetActive(true);
            SetLightOn(true);
        }
    }
}
