/*
 * Declares an empty public class whose constructor does nothing.
 */
namespace LabelsMaker.Models
{
    public class StarterClassForCopy
    {
        public StarterClassForCopy()
        {

        }
    }
}
