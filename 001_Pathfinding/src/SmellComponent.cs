/// <summary>
/// Announces a fruit smell and an animal smell through Messenger when the object starts. Each smell
/// is a SmellDelegated wrapping a getter that reads the public int fields at call time, so later
/// changes to fruitSmell or animalSmell reach listeners without another broadcast.
/// </summary>
public class SmellComponent : BaseDestroyableMonoBehaviour {
	public int fruitSmell;
	public int animalSmell;

	private ISmell FruitSmell { get; set; }
	private ISmell AnimalSmell { get; set; }

	void Awake() {
		// Registers with the destroyable target on this object.
		DestroyableObjectComponent.AddToTarget(this.gameObject, this);
	}

	void Start() {
		this.FruitSmell = new SmellDelegated(this, this.GetFruitSmellValue);
		Messenger.Broadcast(MessangerMessage.FruitSmellAppeared, new SmellAppearedMessage(this.FruitSmell));

		this.AnimalSmell = new SmellDelegated(this, this.GetAnimalSmellValue);
		Messenger.Broadcast(MessangerMessage.AnimalSmellAppeared, new SmellAppearedMessage(this.AnimalSmell));
	}

	private float GetFruitSmellValue() {
		return this.fruitSmell;
	}

	private float GetAnimalSmellValue() {
		return this.animalSmell;
	}
}
