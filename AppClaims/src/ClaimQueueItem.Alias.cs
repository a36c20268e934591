// The other version's name of the queued claim job (ClaimFlowBase2 queues it by type name, as ClaimFlowBase queues ClaimPushJob).
global using ClaimQueueItem = App.Claims.ClaimPushJob;
