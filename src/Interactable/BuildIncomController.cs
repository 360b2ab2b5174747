/*
 * Before the object changes state, drops the current state's income once for each arrived worker,
 * then drops only the extra that the resource manager's income bonus adds. The base class
 * coroutine does the dropping, after an optional image effect and a short pause.
 */
using System.Collections;
using game;
using UnityEngine;

namespace Interactable
{
    public class BuildIncomController : DropIncomController
    {
        [SerializeField] private HitImage BuidingImage;

        
        internal override void BeforStateChange(EventInfo info)
        {
            var all_res = self.CurrentState.Incom.Resources.Copy();
            // Counting down from arrived-1 while i > 0 adds the income arrived-1 times to the
            // first copy. With 3 workers that is a copy plus 2 additions, so 3 times the income.
            // With 0 or 1 arrived the loop does not run and a single income drops.
            for (int i = GetComponent<BuildingWorkerController>().arrivedWorkersCount - 1; i > 0; i--)
            {
                all_res += self.CurrentState.Incom.Resources;
            }
            StartCoroutine(DropAllIncomPlusBonus(all_res));
        }

        private IEnumerator DropAllIncomPlusBonus(ResourceList incom)
        {
            if (BuidingImage)
            {
                BuidingImage.GenerateResourcesEffect();
            }
            
            
            yield return new WaitForSeconds(0.55f);
            yield return DropAllIncom(incom);
            
            // Subtracting the plain income leaves only what the bonus adds, so it is not dropped
            // twice; that part is flagged as bonus.
            var bonusIncom = ResourseLevelManager.Instance.UseAllIncomeResourcesBonus(incom) - incom;
            yield return DropAllIncom(bonusIncom,true);
        }
    }
}
