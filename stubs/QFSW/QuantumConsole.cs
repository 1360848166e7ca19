// Stand-in for QFSW Quantum Console: the command attributes and a console that runs [Command] methods of live objects.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace QFSW.QC
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class CommandAttribute : Attribute
    {
        public CommandAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class CommandDescriptionAttribute : Attribute
    {
        public CommandDescriptionAttribute(string description) { }
    }

    /// <summary>
    /// The console: InvokeCommand("name arg...") calls the [Command] method of that name on the first live
    /// object that has it, arguments converted to the parameter types.
    /// </summary>
    public class QuantumConsole : MonoBehaviour
    {
        public bool IsActive { get; private set; }

        public void Deactivate() => IsActive = false;

        public string InvokeCommand(string command)
        {
            string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            foreach (MonoBehaviour mb in FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
                foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != words.Length - 1 || m.Name != words[0] || !m.IsDefined(typeof(CommandAttribute))) continue;
                    object[] args = ps.Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, words[i + 1], true)
                        : Convert.ChangeType(words[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                    return m.Invoke(mb, args)?.ToString() ?? "";
                }
            return $"No command '{words[0]}' with {words.Length - 1} arguments.";
        }
    }
}
