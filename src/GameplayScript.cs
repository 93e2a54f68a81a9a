/*
 * Activates the car picked by the saved "Car" index, then reads the saved "level" index, clamps 20
 * or above to 19, activates that level (plus the city environment past level 3) and moves the car
 * to that level's spawn point. Levels below 3 also show a rotation hand for 5 seconds. Level 0
 * starts a chain of instruction panels that pause play until OnNextInstruction advances them.
 */
using System.Collections;
using UnityEngine;

public class GameplayScript : MonoBehaviour
{
	public GameObject cityEnv;

	public GameObject[] Levels;

	public GameObject[] Cars;

	public GameObject[] CarPosition;

	public GameObject RotationHand;

	public GameObject[] InstructionsPanel;

	private void Awake()
	{
		Cars[PlayerPrefs.GetInt("Car")].SetActive(true);
	}

	private void Start()
	{
		if (PlayerPrefs.GetInt("level") < 3)
		{
			StartCoroutine(HandShow());
		}
		if (PlayerPrefs.GetInt("level") < 20)
		{
			// Levels and CarPosition need at least 20 entries for this clamp to stay in range.
			LevelHandler(PlayerPrefs.GetInt("level"));
		}
		else
		{
			LevelHandler(19);
		}
		if (PlayerPrefs.GetInt("level") < 1)
		{
			StartCoroutine(ShowInstructions(0));
		}
	}

	private IEnumerator ShowInstructions(int i)
	{
		yield return new WaitForSeconds(2.5f);
		// A tiny nonzero scale nearly freezes gameplay while a panel is up; OnNextInstruction sets
		// it back to 1.
		Time.timeScale = 0.00001f;
		InstructionsPanel[i].SetActive(true);
	}

	/// <summary>
	/// Closes panel nextPanel-1 and shows panel nextPanel after 2.5 s, so it starts at 1. A value of 4
	/// closes all four panels, so InstructionsPanel needs at least four entries.
	/// </summary>
	public void OnNextInstruction(int nextPanel)
	{
		if (nextPanel == 4)
		{
			Time.timeScale = 1f;
			InstructionsPanel[0].SetActive(false);
			InstructionsPanel[1].SetActive(false);
			InstructionsPanel[2].SetActive(false);
			InstructionsPanel[3].SetActive(false);
		}
		else
		{
			Time.timeScale = 1f;
			InstructionsPanel[nextPanel - 1].SetActive(false);
			StartCoroutine(ShowInstructions(nextPanel));
		}
	}

	private IEnumerator HandShow()
	{
		RotationHand.SetActive(true);
		yield return new WaitForSeconds(5f);
		RotationHand.SetActive(false);
	}

	private void Update()
	{
	}

	private void LevelHandler(int currentLevel)
	{
		// The city environment is shown from level 4 onward.
		if (currentLevel > 3)
		{
			cityEnv.SetActive(true);
		}
		Levels[currentLevel].SetActive(true);
		Cars[PlayerPrefs.GetInt("Car")].transform.position = CarPosition[currentLevel].transform.position;
		Cars[PlayerPrefs.GetInt("Car")].transform.rotation = CarPosition[currentLevel].transform.rotation;
	}
}
