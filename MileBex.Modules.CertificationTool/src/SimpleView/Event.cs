/*
 * Defines a composite presentation event whose payload is a CertificationChanges object carrying a
 * single checked flag to subscribers.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace MileBex.Modules.CertificationTool.SimpleView
{
    public class CertificationChanges
    {
        public bool isChecked;

        public CertificationChanges(bool isChecked)
        {
            this.isChecked = isChecked;
        }
    }

    public class CertifcationEvent : CompositePresentationEvent<CertificationChanges> { }
}
