/*
 * Sets one Animator parameter, chosen by type, to a preset value whenever the owning state is
 * entered.
 */
using UnityEngine;

public class SetParameter : StateMachineBehaviour
{
	public enum Type { Bool, Integer, Float, Trigger }

	public Type type;
	public string parameter;
	public bool boolValue;
	public int integerValue;
	public float floatValue;

	private int nameId;

	private void OnEnable()
	{
        // convert string to id
		nameId = Animator.StringToHash(this.parameter);
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        // set parameter
        switch(type)
		{
			case Type.Bool:
				animator.SetBool(nameId, this.boolValue);
				break;
				
			case Type.Integer:
				animator.SetInteger(nameId, this.integerValue);
				break;
			
			case Type.Float:
				animator.SetFloat(nameId, this.floatValue);
				break;
			
			case Type.Trigger:
				// Trigger ignores the stored values and only fires the parameter.
				animator.SetTrigger(nameId);
				break;
		}
	}
}
