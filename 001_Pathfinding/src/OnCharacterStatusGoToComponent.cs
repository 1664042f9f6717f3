/*
 * Watches characters accepted by targets that are exhausted, wounded or both, according to the
 * flags. After a randomly varied delay, each one is sent to a destination with a go-to behavior.
 * Start fills the watch list with characters already in that state, and Messenger status messages
 * add or drop characters later. The dictionary's change event subscribes to a character's
 * Destroyed event when it is added; when it is removed, it clears any go-to behavior and
 * unsubscribes. Update counts down every entry and sends the ones whose delay has run out.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnCharacterStatusGoToComponent : MonoBehaviour {

    public CharacterPredicatesCollection targets;
    public Transform destination;
    public float timeOfStatusToActivate = 10.0f;
    public float timeOfStatusToActivateDeviation = 0.2f;

    public bool onExhausted = false;

    public bool onWounded = false;

    public bool isGoToInterruptable = false;

    public bool isGoToInterruptableByPlayer = false;

    class ObservedCharacterData {
        public ObservedCharacterData(ICharacter character, float timeToActivate) {

            if(character == null) {
                throw new System.ArgumentNullException("character");
            }

            this.Character = character;

            TimeLeftToActivate = timeToActivate;
        }

        public ICharacter Character { get; protected set; }

        public float TimeLeftToActivate { get; set; }

        public GoToBehavior GoToBehavior { get; protected set; }

        /// <summary>
        /// The behavior is put on the agent only while the character exists, and the BehaviorEnded
        /// subscription moves to the new behavior, so only the current one's end is handled.
        /// </summary>
        public void SetBehavior(GoToBehavior goToBehavior) {

            if(Character.IsDestroyed == false) {
                Character.AgentAI.Behavior = goToBehavior;
            }

            if(GoToBehavior != null) {
                GoToBehavior.BehaviorEnded -= GoToBehavior_Ended;
            }

            GoToBehavior = goToBehavior;

            if(GoToBehavior != null) {
                GoToBehavior.BehaviorEnded += GoToBehavior_Ended;
            }
        }

        /// <summary>
        /// The countdown isn't reset here, so while the character is still watched, the next Update
        /// sends it again at once.
        /// </summary>
        private void GoToBehavior_Ended(object sender, System.EventArgs args) {

            GoToBehavior.BehaviorEnded -= GoToBehavior_Ended;
            SetBehavior(null);
        }
    }

    /// <summary>
    /// Keyed by character, so each character has at most one record.
    /// </summary>
    ConsciousDictionary<ICharacter, ObservedCharacterData> ObservedCharacters;

    IVector3 DestinationPosition { get; set; }

    void Start() {

        ObservedCharacters = new ConsciousDictionary<ICharacter, ObservedCharacterData>();
        ObservedCharacters.DictionaryChanged += ObservedCharacters_DictionaryChanged;

        // With no destination set, characters are sent to this object.
        if(destination == null) {
            destination = transform;
        }

        DestinationPosition = new Vector3Transform(destination);

        if(onExhausted) {
            Messenger.AddListener<CharacterValueChangedMessage<bool>>(MessangerMessage.CharacterIsExhaustedChanged, Character_IsExhaustedChanged);
        }

        if(onWounded) {
            Messenger.AddListener<CharacterValueChangedMessage<bool>>(MessangerMessage.CharacterIsHealthyChanged, Character_IsHealthyChanged);
        }

        // With only onExhausted set, for example, this picks the target characters that are
        // exhausted right now.
        var characters = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(
            x => targets.Result(x) && (onExhausted && x.CharacterModel.IsExhausted || onWounded && !x.CharacterModel.IsHealthy)
        );

        foreach(var character in characters) {
            ObservedCharacters.Add(character, new ObservedCharacterData(character, CalculateTimeToActivate()));
        }
    }

    private void Character_IsExhaustedChanged(CharacterValueChangedMessage<bool> message) {

        if(targets.Result(message.Character) == false) {
            return;
        }

        // On recovery, the character stays watched when onWounded is set and it is still wounded.
        if(message.Value) {
            if(ObservedCharacters.ContainsKey(message.Character) == false) {
                ObservedCharacters.Add(message.Character, new ObservedCharacterData(message.Character, CalculateTimeToActivate()));
            }
        }
        else if((onWounded && !message.Character.CharacterModel.IsHealthy) == false) {
            ObservedCharacters.Remove(message.Character);
        }
    }

    private void Character_IsHealthyChanged(CharacterValueChangedMessage<bool> message) {

        if(targets.Result(message.Character) == false) {
            return;
        }

        // A value of false means the character has just become wounded.
        if(message.Value == false) {
            if(ObservedCharacters.ContainsKey(message.Character) == false) {
                ObservedCharacters.Add(message.Character, new ObservedCharacterData(message.Character, CalculateTimeToActivate()));
            }
        }
        else if((onExhausted && message.Character.CharacterModel.IsExhausted) == false) {
            ObservedCharacters.Remove(message.Character);
        }
    }

    private void ObservedCharacters_DictionaryChanged(object sender, DictionaryChangedEventArgs<ICharacter, ObservedCharacterData> args) {

        if(args.DictionaryChangeType == DictionaryChangeType.Added) {

            // Destroyed characters remove themselves through this handler.
            args.Key.Destroyed += Character_Destroyed;
        }
        else if(args.DictionaryChangeType == DictionaryChangeType.Removed) {

            // Clearing the behavior also sets the agent's behavior to null, if the character
            // hasn't been destroyed.
            if(args.Item.GoToBehavior != null) {
                args.Item.SetBehavior(null);
            }

            args.Key.Destroyed -= Character_Destroyed;
        }
    }

    void Character_Destroyed(object sender, System.EventArgs args) {

        ObservedCharacters.Remove(sender as ICharacter);
    }

    float CalculateTimeToActivate() {

        // Each character gets its own delay, timeOfStatusToActivate varied by the deviation.
        return MathUtils.RandomDeviation(timeOfStatusToActivate, timeOfStatusToActivateDeviation);
    }

    void Update() {

        float dTime = Time.deltaTime;

        foreach(var observedCharacterData in ObservedCharacters.Values) {

            observedCharacterData.TimeLeftToActivate -= dTime;
            // A record with no go-to behavior hasn't been sent yet, or its last trip has ended.
            if(observedCharacterData.GoToBehavior == null && observedCharacterData.TimeLeftToActivate <= 0.0f) {
                SendCharacterToDestination(observedCharacterData);
            }
        }
    }

    void SendCharacterToDestination(ObservedCharacterData characterData) {

        // The current behavior is replaced only when there is none or it can be interrupted by the
        // player; otherwise the timer stays at or below zero and another attempt is made next
        // frame.
        if(characterData.Character.AgentAI.Behavior == null || characterData.Character.AgentAI.Behavior.InterruptableByPlayer) {
            var behavior = new GoToBehavior(characterData.Character.AgentAI, DestinationPosition, isGoToInterruptable, isGoToInterruptableByPlayer);
            // Arrival counts once the character is within 0.1 units of the destination.
            behavior.SuccessfulDistanceFromTarget = 0.1f;
            characterData.SetBehavior(behavior);
        }
    }
}
