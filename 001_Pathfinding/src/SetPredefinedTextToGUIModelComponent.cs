/*
 * Writes a predefined text into the text binding of the GUI model supplied by this object's
 * IGUIModelProviderComponent, once at Start.
 */
using UnityEngine;

public class SetPredefinedTextToGUIModelComponent : MonoBehaviour
{
    public PredefinedText predefinedText;

    void Start()
    {
        IGUIModelProviderComponent context = ObjectUtils.SafeGetComponent<IGUIModelProviderComponent>(gameObject);

        // The binding must be a concrete TextBinding, otherwise Start throws
        // MissingBindingException.
        TextBinding binding = context.GetGUIModel().GetBinding<ITextBinding>() as TextBinding;
        if (binding == null)
        {
            throw new MissingBindingException(typeof(TextBinding));
        }

        string text = GameRoot.Instance.TextManager.GetText(predefinedText);
        binding.Text = text;
    }


}
