/*
 * Open/closed flag that fires openEvent or closeEvent on each real change; with tieToGameObject it
 * also mirrors the GameObject's active state in both directions.
 */
using UnityEngine;
using UnityEngine.Events;

public class EscapeMenuItem : MonoBehaviour {
	[SerializeField]
	private UnityEvent openEvent;

	[SerializeField]
	private UnityEvent closeEvent;


	public bool isOpen { get { return open; } }

	[SerializeField]
	private bool open = false;

	[SerializeField]
	private bool tieToGameObject = false;

	void OnEnable()
	{
		if(tieToGameObject) SetState(true);
	}

	void OnDisable()
	{
		if(tieToGameObject) SetState(false);
	}

	public virtual void SetState(bool open)
	{
		// Repeat calls are ignored, so Close or Open followed by the OnDisable or OnEnable they
		// trigger fires each event only once.
		if(this.open == open) return;

		this.open = open;

		if(open) openEvent.Invoke();
		else closeEvent.Invoke();
	}

	public virtual void Close()
	{
		SetState(false);
		if(tieToGameObject) gameObject.SetActive(false);
	}

	public virtual void Open()
	{
		SetState(true);
		if(tieToGameObject) gameObject.SetActive(true);
	}

	public virtual void Toggle()
	{
		if(!open) Open();
		else Close();
	}
}
