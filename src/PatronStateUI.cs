/*
 * Shows a patron's state as text; Init must run before ChangeText, since it fetches the Text
 * component and first shows the patron's mood.
 */
using UnityEngine;

public class PatronStateUI : MonoBehaviour {

	private Patron patron;
	private UnityEngine.UI.Text text;

	void Start () {

	}

	public void Init(Patron patron){
		this.patron = patron;
		text = GetComponent<UnityEngine.UI.Text>();
		text.text = patron.data.mood.ToString();
	}

	public void ChangeText(string newText){
		text.text = newText;
	}

	void Update () {

	}
}
