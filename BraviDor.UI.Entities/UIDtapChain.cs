/*
 * Wraps a DtapChain for the UI and passes Id and Name through to it. When IsUnassigned is set,
 * Environments and AddEnvironment switch to a private list that is not part of the DtapChain, so
 * environments held there never reach the wrapped chain. CanAddEnvironment and CanChangeType
 * enforce that an assigned chain holds at most one Preproduction and at most one Production
 * environment.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BraviDor.Data;
using BraviDor.Data.Types;
using Environment = BraviDor.Data.Environment;

namespace BraviDor.UI.Entities
{
    public class UIDtapChain : IAMObject
    {
        public UIDtapChain()
        {
            DtapChain = new DtapChain();
        }

        public UIDtapChain(DtapChain chain)
        {
            if (chain == null)
                throw new ArgumentNullException("chain");
            DtapChain = chain;
        }

        /// <summary>
        /// Only used while IsUnassigned is true; toggling the flag switches which list is returned
        /// without moving any environment between the lists.
        /// </summary>
        private readonly BindingList<Environment> _unassignedEnvironments = new BindingList<Environment>();

        public DtapChain DtapChain { get; private set; }

        public Guid Id
        {
            set { DtapChain.Id = value; }
            get { return DtapChain.Id; }
        }

        public string Name
        {
            set { DtapChain.Name = value; }
            get { return DtapChain.Name; }
        }

        public BindingList<Environment> Environments
        {
            get { return IsUnassigned ? _unassignedEnvironments : DtapChain.Environments; }
        }

        /// <summary>
        /// Adds without checking; call CanAddEnvironment first to keep the one-Preproduction,
        /// one-Production rule.
        /// </summary>
        public void AddEnvironment(Environment environment)
        {
            if (IsUnassigned)
                _unassignedEnvironments.Add(environment);
            else
                DtapChain.Environments.Add(environment);
        }

        public bool IsNew { get; set; }
        public bool IsUnassigned { get; set; }
        public bool IsAdded { get; set; }

        public override string ToString()
        {
            return DtapChain.Name;
        }

        /// <summary>
        /// Example: an assigned chain that already holds one Production environment counts 1 for
        /// another Production, so the result is false, or an InvalidOperationException is thrown
        /// when throwOnError is true. Other types and unassigned chains always pass.
        /// </summary>
        public bool CanAddEnvironment(Environment environment, bool throwOnError = false)
        {
            if (!IsUnassigned)
            {
                var envType = environment.Type;
                var existingEnvironments = Environments.Count(en => en.Type == envType);
                if ((envType == EnvironmentType.Preproduction || envType == EnvironmentType.Production) &&
                    existingEnvironments > 0)
                {
                    if (throwOnError)
                        throw new InvalidOperationException(string.Format("DTAP chain \"{0}\" already contains environment of type {1}.", Name, envType));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Applies the same rule as CanAddEnvironment, but leaves environments with the same Id out
        /// of the count, so an environment already in the chain does not block itself when its Type
        /// is checked after a change.
        /// </summary>
        public bool CanChangeType(Environment environment, bool throwOnError = false)
        {
            if (!IsUnassigned)
            {
                var envType = environment.Type;
                var existingEnvironments = Environments.Count(en => en.Type == envType && en.Id != environment.Id);
                if ((envType == EnvironmentType.Preproduction || envType == EnvironmentType.Production) &&
                    existingEnvironments > 0)
                {
                    if (throwOnError)
                        throw new InvalidOperationException(string.Format("DTAP chain \"{0}\" already contains environment of type {1}.", Name, envType));
                    return false;
                }
            }
            return true;
        }
    }
}
