/*
 * Adds paging data and a list of string containers to the basic response. Every paging value is a
 * string, so callers must parse them. Nothing here checks TotalPages against TotalCount and
 * PageSize.
 */
using System;
using System.Collections.Generic;

namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class RespuestaPaginatedDatosStringContainer : RespuestaBasicaContainer
    {
        public string TotalCount { get; set; }
        public String PageSize { get; set; }
        public String CurrentPage { get; set; }
        public string TotalPages { get; set; }
        public string PreviousPage { get; set; }
        public string NextPage { get; set; }
        public List<GeneralStringsContainer> ListaContenidoDatos { get; set; }
    }
}
