using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CarHandlerScript : MonoBehaviour
{
	public RCC_CarControllerV3 CurrentCar;

	public GameObject ParkingButton;

	public GameObject GearObject;

	public int CollisionCounter;

	public Text CrashCounterText;

	public GameObject ArrowImage;

	private void Start()
	{
		CrashCounterText.text = CollisionCounter + " / 3";
		CurrentCar = GetComponent<RCC_CarControllerV3>();
	}

	private void Update()
	{
	}

	private void OnCollisionEnter(Collision info)
	{
		if (CollisionCounter > 2)
		{
			return;
		}
		CollisionCounter++;
		CrashCounterText.text = CollisionCounter + " / 3";
		// The level fails on the third collision, which matches the "/ 3" display; later collisions
		// are not counted.
		if (CollisionCounter > 2)
		{
			StartCoroutine(UIScriptHandler.uiHandler.CompleteAndFailed(false));
		}
	}

	private void OnTriggerStay(Collider info)
	{
		if (info.gameObject.tag == "ParkingPoint")
		{
			ArrowImage.SetActive(true);
			if (RCC_SceneManager.Instance.activePlayerVehicle.NGear && CurrentCar.canControl)
			{
				StartCoroutine(WaitforParking());
			}
		}
	}

	private void OnTriggerEnter(Collider info)
	{
		if (info.gameObject.tag == "LevelFailedCollider")
		{
			StartCoroutine(UIScriptHandler.uiHandler.CompleteAndFailed(false));
		}
	}

	private void OnTriggerExit(Collider info)
	{
		if (info.gameObject.tag == "ParkingPoint")
		{
			ArrowImage.SetActive(false);
			// Leaving the spot hides the parking button even if a countdown has already shown it.
			ParkingButton.SetActive(false);
		}
	}

	private IEnumerator WaitforParking()
	{
		// Control is locked before the 3-second wait so the car stays in the spot and OnTriggerStay
		// starts no second wait. Completion passes isCompleted true, while both failure paths pass false.
		GetComponent<RCC_CarControllerV3>().SetCanControl(false);
		ParkingButton.SetActive(true);
		GearObject.SetActive(false);
		yield return new WaitForSeconds(3f);
		ParkingButton.SetActive(false);
		RCC_SceneManager.Instance.activePlayerVehicle.NGear = false;
		StartCoroutine(UIScriptHandler.uiHandler.CompleteAndFailed(true));
	}
}
