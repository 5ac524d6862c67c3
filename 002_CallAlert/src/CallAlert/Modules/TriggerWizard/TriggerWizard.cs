/*
 * Declares callbacks: a no-argument one and one taking an int trigger id.
 */
namespace CallAlert.Modules.TriggerWizard
{
    public delegate void actionsChanged();
    public delegate void currentTriggerChanged(int trigger_id);
}
