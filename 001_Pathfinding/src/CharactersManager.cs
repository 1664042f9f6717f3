/*
 * Keeps a list of live characters and per-type counters, fed by the Messenger's CharacterCreated
 * and CharacterDestroyed messages. It mirrors every counter as formatted text in a TextGUIModel
 * registered with GameRoot's GUIModelsManager. Each message updates the list, adjusts the counter
 * for the character's CharacterType, recomputes the mims total from workers plus guardians, then
 * rewrites all GUI texts. The counters are also exposed as IValueObject<int>, and each
 * ValueChanged handler refreshes the texts of its group. GameRoot.Instance must be set up before
 * construction, because the constructor registers models and reads the display format from Config.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

public class CharactersManager : ICharactersManager
{
    #region characters_count

    /// <summary>
    /// Total mims; it is never incremented directly but recomputed as mimsWorkersCount plus
    /// mimsGuardiansCount whenever either changes through a message.
    /// </summary>
    private ValueObject<int> mimsCount;
    private ValueObject<int> mimsWorkersCount;
    private ValueObject<int> mimsGuardiansCount;

    /// <summary>
    /// Animal counters, each changed by one per created or destroyed character of its type; there
    /// is no animal total.
    /// </summary>
    private ValueObject<int> rabbitsCount;
    private ValueObject<int> chickensCount;
    private ValueObject<int> jelozaursCount;
    private ValueObject<int> sheepsCount;

    #endregion

    #region characters_count_gui_models

    /// <summary>
    /// Text models shown by the GUI, one per counter; they are registered once in the constructor
    /// and their Text is overwritten on every update.
    /// </summary>
    private TextGUIModel mimsCountGUIModel = new TextGUIModel();
    private TextGUIModel mimsWorkersCountGUIModel = new TextGUIModel();
    private TextGUIModel mimsGuardiansCountGUIModel = new TextGUIModel();

    private TextGUIModel rabbitsCountGUIModel = new TextGUIModel();
    private TextGUIModel chickensCountGUIModel = new TextGUIModel();
    private TextGUIModel jelozaursCountGUIModel = new TextGUIModel();
    private TextGUIModel sheepsCountGUIModel = new TextGUIModel();

    #endregion

    /// <summary>
    /// Characters announced as created and not yet destroyed, in arrival order;
    /// GetCharactersCollection and GetCharacters read it.
    /// </summary>
    private List<ICharacter> characters = new List<ICharacter>();

    /// <summary>
    /// Shared by every string.Format call below, so all counters use the same short-number
    /// formatting.
    /// </summary>
    private ShortNumbersFormatProvider formatProvider =
        new ShortNumbersFormatProvider();

    public CharactersManager()
    {
        // Each counter follows the same three steps: create it, hook its ValueChanged handler, and
        // register its text model under the matching GameGUIModels key.
        mimsCount = new ValueObject<int>(this, true);
        mimsCount.ValueChanged +=
            new EventHandler<ValueChangedEventArgs<int>>(MimsCount_ValueChanged);
        GameRoot.Instance.GUIModelsManager.RegisterModel(
            GameGUIModels.MimsCount, mimsCountGUIModel);

        mimsWorkersCount = new ValueObject<int>(this, true);
        mimsWorkersCount.ValueChanged +=
            new EventHandler<ValueChangedEventArgs<int>>(MimsWorkersCount_ValueChanged);
        GameRoot.Instance.GUIModelsManager.RegisterModel(
            GameGUIModels.MimsWorkersCount, mimsWorkersCountGUIModel);

        mimsGuardiansCount = new ValueObject<int>(this, true);
        mimsGuardiansCount.ValueChanged +=
            new EventHandler<ValueChangedEventArgs<int>>(MimsGuardiansCount_ValueChanged);
        GameRoot.Instance.GUIModelsManager.RegisterModel(
            GameGUIModels.MimsGuardiansCount, mimsGuardiansCountGUIModel);

        rabbitsCount = new ValueObject<int>(this, true);
        rabbitsCount.ValueChanged +=
            new EventHandler<ValueChangedEventArgs<int>>(RabbitsCount_ValueChanged);
        GameRoot.Instance.GUIModelsManager.RegisterModel(
            GameGUIModels.RabbitsCount, rabbitsCountGUIModel);

        chickensCount = new ValueObject<int>(this, true);
        chickensCount.ValueChanged +=
            new EventHandler<ValueChangedEventArgs<int>>(ChickensCount_ValueChanged);
        GameRoot.Instance.GUIModelsManager.RegisterModel(
            GameGUIModels.ChickensCount, chickensCountGUIModel);

        jelozaursCount = new ValueObject<int>(this, true);
        jelozaursCount.ValueChanged +=
            new EventHandler<ValueChangedEventArgs<int>>(JelozaursCount_ValueChanged);
        GameRoot.Instance.GUIModelsManager.RegisterModel(
            GameGUIModels.JelozaursCount, jelozaursCountGUIModel);

        sheepsCount = new ValueObject<int>(this, true);
        sheepsCount.ValueChanged +=
            new EventHandler<ValueChangedEventArgs<int>>(SheepsCount_ValueChanged);
        GameRoot.Instance.GUIModelsManager.RegisterModel(
            GameGUIModels.SheepsCount, sheepsCountGUIModel);

        // Counting relies entirely on these two messages; the list and counters start empty.
        Messenger.AddListener<CreationMessage<ICharacter>>(
            MessangerMessage.CharacterCreated,
            new Callback<CreationMessage<ICharacter>>(CharacterCreated));
        Messenger.AddListener<DestroyedMessage<ICharacter>>(
            MessangerMessage.CharacterDestroyed,
            new Callback<DestroyedMessage<ICharacter>>(CharacterDestroyed));

        // Fills the texts once at start, so the GUI shows the initial counts before any message
        // arrives.
        UpdateMimsCountGUIModel();
        UpdateAnimalsCountGUIModel();
    }

    public IValueObject<int> MimsCount { get { return mimsCount; } }
    
    public IValueObject<int> MimsWorkersCount { get { return mimsWorkersCount; } }
    
    public IValueObject<int> MimsGuardiansCount { get { return mimsGuardiansCount; } }
    
    public IValueObject<int> RabbitsCount { get { return rabbitsCount; } }
    
    public IValueObject<int> ChickensCount { get { return chickensCount; } }

    public IValueObject<int> JelozaursCount { get { return jelozaursCount; } }

    private IValueObject<int> SheepsCount { get { return sheepsCount; } }

    /// <summary>
    /// The three mims handlers refresh only the mims texts; the four animal handlers below refresh
    /// only the animal texts.
    /// </summary>
    private void MimsCount_ValueChanged(
        object sender,
        ValueChangedEventArgs<int> args)
    {
        UpdateMimsCountGUIModel();
    }

    private void MimsWorkersCount_ValueChanged(
        object sender,
        ValueChangedEventArgs<int> args)
    {
        UpdateMimsCountGUIModel();
    }

    private void MimsGuardiansCount_ValueChanged(
        object sender,
        ValueChangedEventArgs<int> args)
    {
        UpdateMimsCountGUIModel();
    }

    private void RabbitsCount_ValueChanged(
        object sender,
        ValueChangedEventArgs<int> args)
    {
        UpdateAnimalsCountGUIModel();
    }

    private void ChickensCount_ValueChanged(
        object sender,
        ValueChangedEventArgs<int> args)
    {
        UpdateAnimalsCountGUIModel();
    }

    private void JelozaursCount_ValueChanged(
        object sender,
        ValueChangedEventArgs<int> args)
    {
        UpdateAnimalsCountGUIModel();
    }

    private void SheepsCount_ValueChanged(
        object sender,
        ValueChangedEventArgs<int> args)
    {
        UpdateAnimalsCountGUIModel();
    }

    /// <summary>
    /// Adds the character, then raises the counter for its CharacterType; a type not in the switch
    /// is still listed but changes no counter. Example: with 3 workers and 2 guardians, a new
    /// guardian gives guardians 3 and mims 3 + 3 = 6.
    /// </summary>
    private void CharacterCreated(CreationMessage<ICharacter> message)
    {
        characters.Add(message.GetObject());

        switch (message.GetObject().CharacterType)
        {
            case CharacterType.MimsGuardian:
                mimsGuardiansCount.SetByPassReadOnly(mimsGuardiansCount.Value + 1);
                // The total is taken after the guardian count was raised, so it already includes
                // the new guardian.
                mimsCount.SetByPassReadOnly(mimsWorkersCount.Value + mimsGuardiansCount.Value);
                break;
            case CharacterType.MimsWorker:
                mimsWorkersCount.SetByPassReadOnly(mimsWorkersCount.Value + 1);
                mimsCount.SetByPassReadOnly(mimsWorkersCount.Value + mimsGuardiansCount.Value);
                break;
            case CharacterType.Rabbit:
                rabbitsCount.SetByPassReadOnly(rabbitsCount.Value + 1);
                break;
            case CharacterType.Chicken:
                chickensCount.SetByPassReadOnly(chickensCount.Value + 1);
                break;
            case CharacterType.Jelozaur:
                jelozaursCount.SetByPassReadOnly(jelozaursCount.Value + 1);
                break;
            case CharacterType.Sheep:
                sheepsCount.SetByPassReadOnly(sheepsCount.Value + 1);
                break;
        }

        // Both groups are refreshed after every message, whatever the type, on top of any refresh
        // the ValueChanged handlers make.
        UpdateMimsCountGUIModel();
        UpdateAnimalsCountGUIModel();
    }

    /// <summary>
    /// Mirror of CharacterCreated: removes the character, lowers its type's counter and recomputes
    /// the mims total. The counter is lowered from the message's type even when Remove finds no
    /// such character in the list.
    /// </summary>
    private void CharacterDestroyed(DestroyedMessage<ICharacter> message)
    {
        characters.Remove(message.GetObject());

        switch (message.GetObject().CharacterType)
        {
            case CharacterType.MimsGuardian:
                mimsGuardiansCount.SetByPassReadOnly(mimsGuardiansCount.Value - 1);
                mimsCount.SetByPassReadOnly(mimsWorkersCount.Value + mimsGuardiansCount.Value);
                break;
            case CharacterType.MimsWorker:
                mimsWorkersCount.SetByPassReadOnly(mimsWorkersCount.Value - 1);
                mimsCount.SetByPassReadOnly(mimsWorkersCount.Value + mimsGuardiansCount.Value);
                break;
            case CharacterType.Rabbit:
                rabbitsCount.SetByPassReadOnly(rabbitsCount.Value - 1);
                break;
            case CharacterType.Chicken:
                chickensCount.SetByPassReadOnly(chickensCount.Value - 1);
                break;
            case CharacterType.Jelozaur:
                jelozaursCount.SetByPassReadOnly(jelozaursCount.Value - 1);
                break;
            case CharacterType.Sheep:
                sheepsCount.SetByPassReadOnly(sheepsCount.Value - 1);
                break;
        }

        UpdateMimsCountGUIModel();
        UpdateAnimalsCountGUIModel();
    }

    /// <summary>
    /// Returns a read-only wrapper over the live list, so it shows later additions and removals but
    /// cannot be used to change them.
    /// </summary>
    public ReadOnlyCollection<ICharacter> GetCharactersCollection()
    {
        return characters.AsReadOnly();
    }

    /// <summary>
    /// Scans the list in order and copies matches into a new list, so callers may modify the result
    /// freely; no match gives an empty list, and a null predicate throws ArgumentNullException.
    /// </summary>
    public List<ICharacter> GetCharacters(Predicate<ICharacter> predicate)
    {
        if (predicate == null)
        {
            throw new ArgumentNullException("predicate");
        }

        List<ICharacter> results = new List<ICharacter>();

        for (int i = 0; i < characters.Count; i++)
        {
            if (predicate(characters[i]))
            {
                results.Add(characters[i]);
            }
        }

        return results;
    }

    /// <summary>
    /// Rebuilds the three mims texts from the current values with the configured
    /// MimsCountDisplayFormat; the format is read from Config on every call, so a changed setting
    /// shows on the next update.
    /// </summary>
    private void UpdateMimsCountGUIModel()
    {
        string mimsCountDisplayFormat = GameRoot.Instance.Config.MimsCountDisplayFormat;

        mimsCountGUIModel.Text = string.Format(
            formatProvider,
            mimsCountDisplayFormat,
            MimsCount.Value);
        mimsWorkersCountGUIModel.Text = string.Format(
            formatProvider,
            mimsCountDisplayFormat,
            MimsWorkersCount.Value);
        mimsGuardiansCountGUIModel.Text = string.Format(
            formatProvider,
            mimsCountDisplayFormat,
            MimsGuardiansCount.Value);
    }

    /// <summary>
    /// Animal texts reuse MimsCountDisplayFormat and the same provider, so mims and animal counts
    /// are shown in one style.
    /// </summary>
    private void UpdateAnimalsCountGUIModel()
    {
        string mimsCountDisplayFormat = GameRoot.Instance.Config.MimsCountDisplayFormat;

        rabbitsCountGUIModel.Text = string.Format(
            formatProvider,
            mimsCountDisplayFormat,
            RabbitsCount.Value);
        chickensCountGUIModel.Text = string.Format(
            formatProvider,
            mimsCountDisplayFormat,
            ChickensCount.Value);
        jelozaursCountGUIModel.Text = string.Format(
            formatProvider,
            mimsCountDisplayFormat,
            JelozaursCount.Value);
        sheepsCountGUIModel.Text = string.Format(
            formatProvider,
            mimsCountDisplayFormat,
            SheepsCount.Value);
    }
}
