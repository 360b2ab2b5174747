/*
 * Fills an object's info bubble with its current and next resource income, read from a serialized
 * table by a clamped index, and adds a second mail row when the mail bonus changes its base
 * amount. Income text includes any bonus the resource level manager adds on top of the base value.
 */
using System.Text;
using UnityEngine;
using game;

namespace Interactable {
    public class GiveResourcesBubble : MonoBehaviour, IObjectComponent {
        [SerializeField] 
        private int[] Values = { 0, 10, 20, 30, 40 , 0};
        /// <summary>
        /// Not serialized, so it keeps these six values and is read with the same Index as Values.
        /// </summary>
        private int[] Mail = { 0, 1, 2, 3, 4 , 0};
        [SerializeField]
        private Sprite BuildingIncom;
        [SerializeField]
        private Sprite MailIncom;
        private int Index;
        private InteractableObject self;

        public void IndexUpdate(int inc){
            Index += inc;
            if (Index < 0){
                Index = 0;
                return;
            }

            // Index stays in 0 to Length minus 2 so Index + 1 is valid.
            if (Index >= Values.Length - 1){
                Index = Values.Length - 2;
            }
        }

        public void OnStartObject(){
            self = GetComponent<InteractableObject>();
            self.OnBubbleInfoUpdate.AddListener(OnBubbleInfoUpdate);
        }

        private void OnBubbleInfoUpdate(BubbleInfo info){
            info.buildingIncom = BuildingIncom;
            info.nowText = GetBubbleText(Values[Index]);
            // The next value is shown only while the object still has a current state.
            if (self.CurrentState != null)
                info.afterText = GetBubbleText(Values[Index + 1]);

            if (MailIncom && ResourseLevelManager.Instance.UseAllIncomeResourcesBonus(MailIncom, 100) != 100)
                OnBubbleInfoUpdateMail(info);
        }
        
        private void OnBubbleInfoUpdateMail(BubbleInfo info){
            info.buildingSecondIncom = MailIncom;
            info.nowSecondText = Mail[Index].ToString();
            if (self.CurrentState != null)
                info.afterSecondText = Mail[Index + 1].ToString();
        }

        /// <summary>
        /// Reused across calls and cleared before each text is built.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder();
        private string GetBubbleText(int value){
            if (value <= 0)
                return string.Empty;

            // The bonus is the amount added beyond the base: 20 raised to 25 prints "20 + 5", with
            // no bonus it prints "20", and 0 or less prints nothing.
            int bonusIncome = ResourseLevelManager.Instance.UseAllIncomeResourcesBonus(BuildingIncom, value) - value;
            stringBuilder.Clear().Append(value);
            if (bonusIncome > 0)
                stringBuilder.Append(" + ").Append(bonusIncome);
            
            return stringBuilder.ToString();
        }
    }
}
