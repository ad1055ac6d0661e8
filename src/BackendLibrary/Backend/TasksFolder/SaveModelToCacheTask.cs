/*
 * Writes the current model to the local cache, and throws LpNecessaryTaskFailedException when the
 * client id is empty or the public id is zero. Before saving it copies the engine's promo-code
 * flag into the model, the reverse of the copy LoadModelFromCacheTask makes after loading.
 */
using System;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SaveModelToCacheTask : Task
    {
        public SaveModelToCacheTask(Action successContinuationAction = null, Action failContinuationAction = null)
            : base("SaveModelToCacheTask", true, successContinuationAction, failContinuationAction)
        {
        }

        public override void ExecuteTask()
        {
            if (string.IsNullOrEmpty(Engine.Instance.Model.ClientId) || Engine.Instance.Model.PublicId == 0)
            {               
                throw new LpNecessaryTaskFailedException("Empty clientId in current model");
            }

            Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = Engine.DoNotAskUserAboutPromoCodeAnymore;

            ModelCache.SaveModel();
        }
    }
}
