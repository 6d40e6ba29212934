/*
 * Abstract, stateless base type for the serializable database command classes.
 */
using System;

namespace Cysabex.WebSocketCommands.Implementation
{
    /// <summary>
    /// SerializableAttribute is not inherited, so each derived command declares it again.
    /// </summary>
    [Serializable]

    public abstract class WebSocketCommand
    {
        protected WebSocketCommand()
        {
           
        }
    }
}
