namespace PatrolModel.Api
{
}
