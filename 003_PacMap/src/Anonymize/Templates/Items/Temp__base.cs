namespace PacMap.Anonymize.Templates.Items
{
    /// <summary>
    /// Base of the protocol sections of a template; keeps the template that owns the section.
    /// </summary>
    public abstract class Temp__base
    {
        protected Template template;

        public Temp__base(Template owner)
        {
            template = owner;
        }
    }
}
