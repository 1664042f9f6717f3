/*
 * Tracks how many stored characters of one type sit in a spaceport and reports victory once that
 * count reaches the target. The spaceport is held in a socket: OnStart picks the spaceport holding
 * the most such characters, and each cargo-change message may move the socket to a spaceport
 * holding strictly more. Every socket change or cargo update recomputes the count, refreshes the
 * displayed text and sets the objective state. The socket and its change handler are set up in
 * OnAwake, so they exist before OnStart assigns the first spaceport.
 */
using System.Linq;
using UnityEngine;

public class CharactersInSpaceportVictorySubConditionComponent : IVictorySubConditionComponent
{
	public CharacterType characterType;
	public int targetCharactersCount = 1;
	public bool signalOnce;

	public string format = "Characters - {0} from {1} in spaceport";
	public string formatKey = string.Empty;

	private ISocket<ISpaceport> SpaceportSocket { get; set; }

	protected sealed override void OnAwake() 
	{
		base.OnAwake();
		SpaceportSocket = Sockets.GetSocket<ISpaceport>();

		SpaceportSocket.ObjectChanged += SpaceportSocket_ObjectChanged;
	}

	protected sealed override void OnStart()
	{
		// A non-empty key replaces the inline format with localized text before the base start
		// logic runs.
		if (string.IsNullOrEmpty(formatKey) == false)
		{
			format = GameRoot.Instance.TextManager.GetText(formatKey);
		}

		base.OnStart();

		Messenger.AddListener<SpaceportStoredCargoChangedMessage>(
			MessangerMessage.SpaceportStoredCargoChanged, 
			SpaceportStoredCargoChanged);

		ISpaceport[] spaceports = GameRoot.Instance.StructuresCollection.GetSpaceports();
		// With no spaceports the socket stays empty and UpdateState shows zero.
		if (spaceports.Length > 0)
		{
			SpaceportSocket.Object = spaceports
				.MaxBy(x => x.StoredCharacters.FindAll(y => y.CharacterType == characterType).Count);
		}

		UpdateState();
	}

	private void SpaceportSocket_ObjectChanged(object sender, SocketObjectChangedEventArgs<ISpaceport> args)
	{
		UpdateState();
	}

	private void SpaceportStoredCargoChanged(SpaceportStoredCargoChangedMessage message)
	{
		// When the socket switches, the refresh relies on the ObjectChanged subscription;
		// UpdateState is called directly only when the socket keeps its spaceport.
		if (message.Spaceport != SpaceportSocket.Object &&
			ShouldChangeSpaceport(message.Spaceport))
		{
			SpaceportSocket.Object = message.Spaceport;
		}
		else
		{
			UpdateState();
		}
	}

	/// <summary>
	/// An empty socket always accepts the new spaceport. Otherwise the counts of the tracked type
	/// are compared, and a tie keeps the current one.
	/// </summary>
	private bool ShouldChangeSpaceport(ISpaceport newSpaceport)
	{
		if (SpaceportSocket.Object == null)
		{
			return true;
		}
		else
		{
			int oldCount = SpaceportSocket.Object.StoredCharacters.FindAll(x => x.CharacterType == characterType).Count;
			int newCount = newSpaceport.StoredCharacters.FindAll(x => x.CharacterType == characterType).Count;
			return oldCount < newCount;
		}
	}

	private void UpdateState()
	{
		// With signalOnce, any resolved state is final and the text stops updating.
		if (signalOnce == true && VictoryConditionState != global::ObjectiveState.Unresolved)
		{
			return;
		}

		ISpaceport spaceport = SpaceportSocket.Object;

		int charactersCount = 0;
		if (spaceport != null)
		{
			charactersCount = spaceport.StoredCharacters.FindAll(x => x.CharacterType == characterType).Count;
		}
		// The shown count is capped at the target, so 5 stored against a target of 3 shows 3 from
		// 3.
		charactersCount = Mathf.Min(charactersCount, targetCharactersCount);

		text.SetByPassReadOnly(string.Format(format, charactersCount, targetCharactersCount));

		if (charactersCount >= targetCharactersCount)
		{
			VictoryConditionState = ObjectiveState.Victory;
		}
		else
		{
			VictoryConditionState = ObjectiveState.Unresolved;
		}
	}
}
