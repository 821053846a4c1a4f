/*
 * Maps each Command to a single handler and calls that handler with the given argument on execute.
 * Registering again replaces the handler, and executing a command with no handler does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dratetix
{
	public class CommandManager {
		public delegate void CommandHandler(object args);
		
		protected Dictionary<Command, CommandHandler> handlers;

		public CommandManager() {
			handlers = new Dictionary<Command, CommandHandler>();
		}

		public void register(Command command, CommandHandler handler) {
			handlers[command] = handler;
		}
		
		public void unregister(Command command) {
			handlers.Remove(command);
		}

		public void execute(Command command, object args) {
			if(handlers.ContainsKey(command)) {
				handlers[command](args);
			}
		}
	}
}
