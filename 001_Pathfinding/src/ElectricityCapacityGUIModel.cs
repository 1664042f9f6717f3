/// <summary>
/// Shows the total capacity of all accumulators as both an int value binding and its text. The
/// constructor subscribes to structure-added and structure-removed messages. Each message that
/// involves an accumulator triggers a full recount from the structure collection rather than an
/// incremental change. Until the first such message, the text reads "0", the default of the int
/// binding.
/// </summary>
public class ElectricityCapacityGUIModel : BaseControlGUIModel
{
	public ElectricityCapacityGUIModel()
	{
		ElectricityCapacityBinding = new ValueBinding<int>();
        Bindings.Add(ElectricityCapacityBinding);
        ElectricityCapacityText = new TextBinding();
        Bindings.Add(ElectricityCapacityText);

        Messenger.AddListener<StructureAddedMessage>(MessangerMessage.StructureAdded, Messenger_StructureAdded);
        Messenger.AddListener<StructureRemovedMessage>(MessangerMessage.StructureRemoved, Messenger_StructureRemoved);

        ElectricityCapacityText.Text = ElectricityCapacityBinding.Value.ToString();
	}

    private ValueBinding<int> ElectricityCapacityBinding
    {
        get;
        set;
    }

    private TextBinding ElectricityCapacityText
    {
        get;
        set;
    }

    private void Messenger_StructureAdded(StructureAddedMessage message)
    {
        if (message.Structure is IAccumulator)
        {
            UpdateValue(); 
        }
    }

    private void Messenger_StructureRemoved(StructureRemovedMessage message)
    {
        if (message.Structure is IAccumulator)
        {
            UpdateValue();
        }
    }

    private void UpdateValue()
    {
        IAccumulator[] AccumulatorStructs = GameRoot.Instance.StructuresCollection.GetAccumulators();

        float MaxEnergy = 0f;

        foreach (IAccumulator accumulator in AccumulatorStructs)
        {
            MaxEnergy += accumulator.MaxEnergy;
        }

        // The float sum is truncated, so 149.9 becomes 149 in both bindings.
        ElectricityCapacityBinding.Value = (int)MaxEnergy;
        ElectricityCapacityText.Text = ((int)MaxEnergy).ToString();
    }
}
