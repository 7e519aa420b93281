/*
 * Steps through tutorial elements one at a time with localized text, and saves completion under
 * idNumber.
 */
using UnityEngine;

public class ChainTutorial : MonoBehaviour {
    public int idNumber;
    public int currentStep;
    public TutorialElement[] elements;
    public TextMesh tutorialTextMesh;
    public GameObject tutorialAvatar;
    public ContractAsset neededContract;
    public bool showOnStart = true;

    [System.Serializable]
    public class TutorialElement {
        public GameObject elementObject;
        public SoLocalizationText tutorialText;
    }

    void Start() {
        // Skipped if this tutorial was already saved as done or its required contract is not done.
        if(GameController.GetTutorialState(idNumber) == true || (neededContract != null && !neededContract.IsDone()) ) {
            //nothing to show
        }
        else {
            if(showOnStart) {
                tutorialAvatar.SetActive(true);
                SetupCurrentTutorialElement();
            }
        }
    }
    void Update() {
    }
    public void OnNextStep() {
        elements[currentStep].elementObject.SetActive(false);
        currentStep++;
        // With 3 elements, advancing from step 2 makes currentStep 3, which ends the tutorial,
        // saves it and hides the avatar.
        if(elements.Length > currentStep) {
            SetupCurrentTutorialElement();
        }
        else {
            GameController.SaveTutorialProgress(idNumber);
            tutorialAvatar.SetActive(false);
        }
    }

    public void SetupCurrentTutorialElement() {
        elements[currentStep].elementObject.SetActive(true);
        tutorialTextMesh.text = elements[currentStep].tutorialText.Text;
    }
}
