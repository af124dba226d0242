// Part of the game-server stand-in (stubs/GameServer): the master parameters, answered as they stand in the data
// files of data/ (shaped as the client's models read them), and the function note, from the levels in its file.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class MasterHandlers
	{
		/// <summary>
		/// Path -> data file (data/<name>.json).
		/// </summary>
		static readonly Dictionary<string, string> FILES = new Dictionary<string, string>
		{
			{ "/parameter/get", "parameter" },
			{ "/rockstar/getparameter", "rockstar" },
			{ "/asset/init-island", "asset-init-island" },
			{ "/asset/island", "asset-island" },
			{ "/tutorialskip/getskipnote", "tutorialskipnote" },
			{ "/gold/purchaseitemlist", "purchaseitemlist" },
		};

		public static void Register(Dictionary<string, Handler> h)
		{
			foreach (KeyValuePair<string, string> file in FILES)
			{
				string name = file.Value;
				h[file.Key] = delegate (Request req) { return req.server.Master(name); };
			}
			h["/function/getfunctionnote"] = FunctionNote;
		}

		/// <summary>
		/// FunctionNoteRecvModel: data/functionnote.json gives each function (FunctionType name) the level from
		/// which it is released; the note tells the user which of them it has reached.
		/// </summary>
		static JsonNode FunctionNote(Request req)
		{
			UserState u = req.RequireUser();
			JsonObject data = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> function in req.server.Master("functionnote").AsObject())
			{
				data[function.Key] = u.level >= (int)function.Value;
			}
			JsonObject model = new JsonObject();
			model["data"] = data;
			return model;
		}
	}
}
