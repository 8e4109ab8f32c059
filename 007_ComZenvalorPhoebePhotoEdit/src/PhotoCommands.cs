/*
 * Provides WPF routed UI commands for photo editing. Each command is created lazily and cached in
 * a static array indexed by its CommandId value.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoCommands
    {
        private enum CommandId : byte
        {
            EscCommand,
            /// <summary>
            /// Last sizes the command array, giving slots 0 through 20; EscCommand uses slot 0.
            /// </summary>
            Last = 21
        }

        private static RoutedUICommand[] m_internalCommands = new RoutedUICommand[(byte)CommandId.Last];

        public static RoutedUICommand EscCommand
        {
            get { return EnsureCommand(CommandId.EscCommand); }
        }

        private static string GetPropertyName(CommandId commandId)
        {
            string name = String.Empty;
            switch (commandId)
            {
                case CommandId.EscCommand:
                    name = "EscCommand";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Returns the cached command for an id below Last, creating it the first time under a lock
        /// on the array's SyncRoot so concurrent callers get the same instance. Ids without a
        /// GetPropertyName case get an empty name and text, and ids at or past Last give null.
        /// </summary>
        private static RoutedUICommand EnsureCommand(CommandId idCommand)
        {
            if (idCommand >= 0 && idCommand < CommandId.Last)
            {
                lock (m_internalCommands.SyncRoot)
                {
                    if (m_internalCommands[(byte)idCommand] == null)
                    {
                        RoutedUICommand command = new RoutedUICommand(GetPropertyName(idCommand), GetPropertyName(idCommand), typeof(PhotoCommands));
                        m_internalCommands[(byte)idCommand] = command;
                    }
                }

                return m_internalCommands[(byte)idCommand];
            }
            return null;
        }
    }
}
