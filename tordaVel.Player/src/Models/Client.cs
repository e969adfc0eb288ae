/*
 * Wraps an API client record and passes its ID, internal name (as Name) and type through as
 * read-only properties.
 */
using System;
using tordaVel.API.Models;

namespace tordaVel.Player.Models
{
    public class Client : APIBackedModel<Client, tordaVel.API.Models.Client>
    {
        public int ID => APIModel.ID;
        public string Name => APIModel.InternalName;
        public ClientType Type => APIModel.Type;

        public Client(tordaVel.API.Models.Client apiModel) : base(apiModel)
        {
        }		
    }
}
