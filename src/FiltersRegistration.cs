/*
 * Registers settings-assistant types with the Unity container when this extension initializes.
 * DefinedTermsSettingsAssistant is registered by name with a container-controlled lifetime
 * manager, then mapped under that same name to ISettingsAssistant and to
 * IHandle<DocumentBeforeCloseArgs>.
 */
using Unity;
using Unity.Extension;
using Unity.Lifetime;
using Symenex.Filters.SettingsAssistant;
using Symenex.Helpers.Events;
using Symenex.Helpers.Events.Arguments;
using Symenex.IQ.Build.SettingsAssistant;

namespace Symenex.Filters
{
    public class FiltersRegistration : UnityContainerExtension
    {
        protected override void Initialize()
        {
            // Settings Assistants...
            Container.RegisterType<DefinedTermsSettingsAssistant>("DefinedTermsSettingsAssistant",
                                                                  new ContainerControlledLifetimeManager());
            Container.RegisterType<ISettingsAssistant, DefinedTermsSettingsAssistant>("DefinedTermsSettingsAssistant");
            Container.RegisterType<IHandle<DocumentBeforeCloseArgs>, DefinedTermsSettingsAssistant>(
                "DefinedTermsSettingsAssistant");
            // Unnamed default mapping, so resolving IDefinedTermsDescriptionsProvider without a
            // name yields DefinedTermsDescriptionsProvider.
            Container.RegisterType<IDefinedTermsDescriptionsProvider, DefinedTermsDescriptionsProvider>();
        }
    }
}
