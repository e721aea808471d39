using AutoMapper;
using Valnovik.Mobile.Data.Models;
using WhiteLabel.Shared.DTOs;

namespace Valnovik.Mobile
{
    public static class AutoMapperConfig
    {
        /// <summary>
        /// Maps the server's DTOs onto the local models for the static Mapper.
        /// </summary>
        public static void Initialize()
        {
            // App can be created again in the same process, and the static Mapper takes one
            // Initialize only, so it is reset first.
            Mapper.Reset();
            Mapper.Initialize(cfg => cfg.CreateMap<Notification, NotificationData>());
        }
    }
}
