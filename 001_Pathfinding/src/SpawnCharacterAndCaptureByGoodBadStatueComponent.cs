/*
 * At start, broadcasts spawnCount create-character messages at this object's position and
 * rotation. Each message carries a callback in which the good/bad statue captures the created
 * character and, when generateShades is set, generates a shade.
 */
using UnityEngine;

public class SpawnCharacterAndCaptureByGoodBadStatueComponent : MonoBehaviour {

    public GoodBadStatueComponent goodBadStatue;
    public bool generateShades = false;
	
	public CharacterType characteType = CharacterType.MimsWorker;
	/// <summary>
	/// A spawnCount of zero or less sends no messages.
	/// </summary>
	public int spawnCount = 1;
	
	void Start() {
        for (int i = 0; i < this.spawnCount; i++) {
            CharacterCreationData aCCD = new CharacterCreationData();
            aCCD.CharacterType = this.characteType;
            // The callback captures this component and is run by whichever handler receives the
            // message.
            CreateCharecterMessage aCreateCharacterMessage = new CreateCharecterMessage(aCCD, new Vector3Wrapper(this.transform.position), new QuaternionWrapper(this.transform.rotation), (x) => {
                this.goodBadStatue.CaptureCharacter(x);
                if (this.generateShades) {
                    this.goodBadStatue.GenerateShade();
                }
            });
            Messenger.Broadcast(MessangerMessage.CreateCharacter, aCreateCharacterMessage);
        }
	}	
}
