/*
 * Holds a template id with string-to-string parameters; Parameters stays null until assigned.
 */
using System.Collections.Generic;

public class MessageTemplate {

	public MessageTemplate() {

	}

	public string TemplateId { get; set; }

	public Dictionary<string, string> Parameters { get; set; }
}
